namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Constants shared by every frame builder.
    /// </summary>
    public static class CommunicationDataDefine
    {
        /// <summary>
        /// The three bytes every F0F1F2 frame (request and reply) starts with.
        /// </summary>
        public static readonly byte[] CMD_COMMU_FLAGS = { 0xF0, 0xF1, 0xF2 };

        /// <summary>
        /// Station number that leads the write frames ([SLAVE][FF]...) and their 3-byte replies.
        /// </summary>
        public const byte SLAVE_ADDRESS = 0x01;

        /// <summary>
        /// Byte 5 of a reply that carries the answer; anything else in a 7-byte reply is an error code.
        /// </summary>
        public const byte RESPONSE_OK = 0x60;

        /// <summary>Function codes of the password checks (upload, download, monitor).</summary>
        public const byte PASSWORD_UPLOAD = 0x05;
        public const byte PASSWORD_DOWNLOAD = 0x06;
        public const byte PASSWORD_MONITOR = 0x07;

        /// <summary>File codes of a download/upload: the compiled program and the project file.</summary>
        public const byte FILE_EXE = 0x30;
        public const byte FILE_PROJECT = 0x31;
    }
}
