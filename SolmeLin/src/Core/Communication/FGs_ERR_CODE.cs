namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Result code a PLC reply carries: byte 2 of the 3-byte write reply, byte 5 of the 7-byte
    /// exception reply. FGs_CARRY_OK is the only success.
    /// </summary>
    public enum FGs_ERR_CODE : byte
    {
        /// <summary>执行成功</summary>
        FGs_CARRY_OK = 0x20,
        /// <summary>校验错误（帧CRC或文件校验）</summary>
        FGs_CRC_ERR = 0x21,
        /// <summary>命令不支持、顺序不对或被拒绝</summary>
        FGs_CMD_ERR = 0x22,
        /// <summary>地址超出范围</summary>
        FGs_ADDR_ERR = 0x23,
        /// <summary>长度错误</summary>
        FGs_LENGTH_ERR = 0x24,
        /// <summary>密码错误</summary>
        FGs_PASSWORD_ERR = 0x25,
        /// <summary>PLC运行中，不允许此操作</summary>
        FGs_RUNNING_ERR = 0x26,
        /// <summary>数据超出PLC容量</summary>
        FGs_BEYOND_ERR = 0x27,
        /// <summary>回复不完整或格式不对</summary>
        FGs_FRAME_ERR = 0x2E,
        /// <summary>未知错误码</summary>
        FGs_UNKNOWN_ERR = 0x2F,
    }
}
