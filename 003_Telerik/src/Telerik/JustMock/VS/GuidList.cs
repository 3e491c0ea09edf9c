/*
 * Guids identifying the package and its command sets, kept as string constants for attribute
 * arguments and as parsed Guid values for code.
 */
using System;

namespace Telerik.JustMock.VS
{
    internal static class GuidList
    {
        public const string guidTelerik_JustMock_VSPkgString = "0a72e70c-4c0c-4ef0-8212-59acf681f885";
        public const string guidTelerik_JustMock_VSCmdSetString = "57262370-9594-49f1-9119-36c4f9984206";
        public const string guidTelerik_CommonPackageCmdSetString = "e281d250-0488-419a-9b4c-59952015585f";

        /// <summary>
        /// Parsed once, when the class is first used.
        /// </summary>
        public static readonly Guid guidTelerik_JustMock_VSCmdSet = new Guid(guidTelerik_JustMock_VSCmdSetString);
        public static readonly Guid guidTelerik_CommonPackageCmdSet = new Guid(guidTelerik_CommonPackageCmdSetString);
    }
}
