/*
 * Enumerates named entries of the parameter and data sets, with the Para_ members first and the
 * Data_ members after them.
 */
namespace Draverio.DALVATO
{
    public enum Enum_DALVATODataSetAddress
    {
        /// <summary>
        /// No explicit values are given, so each member equals its position: Para_D0_ParaIndex is
        /// 0, Data_D0_XTotalLen is 11 and Data_D8_Resolution is 29.
        /// </summary>
        Para_D0_ParaIndex,
        Para_D2_KeyPointCount,
        Para_D4_XPower,
        Para_D6_YPower,
        Para_D8_KeyPointUnit,
        Para_D10_XRMov,
        Para_D12_XRPls,
        Para_D14_YRMov,
        Para_D14_YDiameter,
        Para_D16_YRPls,
        Para_D18_YLimitedVelocity,
        Data_D0_XTotalLen,
        Data_D2_SyncDegree,
        Data_D4_KnifeNumber,
        Data_D6_CurveType,
        Data_D8_SyncStartDegree,
        Data_D10_SyncStartX,
        Data_D12_StartVelocity,
        Data_D2_XAcceLen,
        Data_D4_XSyncLen,
        Data_D6_XDeceLen,
        Data_D8_XPToNLen,
        Data_D10_XNToPLen,
        Data_D12_YLimitLen,
        Data_D16_XPreWaitLen,
        Data_D0_X,
        Data_D2_Y,
        Data_D4_LineType,
        Data_D6_K,
        Data_D8_Resolution,
    }
}
