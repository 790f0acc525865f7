/*
 * Lists items of a cam attribute table: D-prefixed entries, M-prefixed entries and reserved
 * ranges, declared in groups rather than in the order of the numbers in their names.
 */
namespace Draverio.DALVATO
{
    public enum Enum_DALVATOParamsAttributeItem
    {
        /// <summary>
        /// Values are implicit, so a member's number is its declaration position, not the number in
        /// its name: D0_TableId is 0, M0_Warning is 26, D108_SampleScaleFactor is 36.
        /// </summary>
        D0_TableId,
        D2_ErrorState,
        D4_XPulseCount,
        D6_XPhasePosition,
        D8_YPulseCount,
        D10_YPhasePosition,
        D12_YCurrentPulseCount,
        D14_XCurrentVelocity,
        D16_XMaxinumVelocity,
        D18_YCurrentVelocity,
        D20_YSpecialFrequency,
        D22_YCurrentPulseValue,
        D24_YStageIndex,
        D26_PeriodTotal,
        D28_CorrectiveTotallyVolumn,
        D48_XType,
        D50_XPosIndex,
        D72_FixSignal,
        D74_CAMStartSignal,
        D76_CAMStartSignalAddress,
        D78_FixSignalInvokeNumber,
        D98_CAMExecutedPeriodNumber,
        D100_CAMFlyCarLimit,
        D102_XAdjustPhasePosition,
        D104_XAdjustPhaseVelocity,
        D106_ZeroSignalFix,

        M0_Warning,
        M1_Initialize,
        M2_XYGearClose,
        M3_PeriodEnd,
        M4_PhaseAdjust,
        M5_StopMode,
        M6_DataHolding,
        M7_NextPeriod,
        M8_CorrectInitSignal,
        M9_ClearError, 

        D108_SampleScaleFactor,
        D110_VelocityFixFactor,
        D30_VelocityFixVolume,
        D80_SearchXInput,
        D82_SearchYOutput,
        D84_RectifySignalLoc,

        M10_SearchSignal,
        M11_ProhibitReverse,
        M12_SearchListXAxisLocated,
        
        /// <summary>
        /// Each reserved member is a single value, 45 through 49, even though its name spans a
        /// range.
        /// </summary>
        D32_D46_Reserved,
        D52_D70_Reserved,
        D86_D96_Reserved,
        D112_D126_Reserved,
        M13_M31_Reserved,

    }
}
