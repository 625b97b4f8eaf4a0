/*
 * Native structures and options for querying and running browser commands, laid out sequentially
 * to match their COM counterparts.
 */
using System;
using System.Runtime.InteropServices;

namespace browserClient
{
    [StructLayout(LayoutKind.Sequential)]
    public struct OLECMD
    {
        public uint cmdID;
        public uint cmdf;
    }

    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT = 0,
        OLECMDEXECOPT_PROMPTUSER = 1,
        OLECMDEXECOPT_DONTPROMPTUSER = 2,
        OLECMDEXECOPT_SHOWHELP = 3
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OLECMDTEXT
    {
        public uint cmdtextf;
        public uint cwActual;
        public uint cwBuf;
        /// <summary>
        /// Only the first character of the text buffer is declared; cwBuf gives its capacity.
        /// </summary>
        public char rgwz;
    }
}
