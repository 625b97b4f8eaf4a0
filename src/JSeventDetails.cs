/*
 * Stores everything one script event carries, all set once in the constructor. Only when the type
 * is "external" does the constructor also fill values: it splits value_Renamed at each comma into
 * tokens, passes the token list to XMLparser.searchAndReplace with ConstInterface.HTML_COMMA, and
 * keeps the first ctrlNumber tokens. For every other type, values stays null.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Web;

namespace browserClient
{
    class JSeventDetails
    {
        protected internal String type;
        protected internal String ctrlName;
        protected internal Control ctrl;
        protected internal String value_Renamed;
        /// <summary>
        /// Filled only for "external" events, with one entry per expected argument.
        /// </summary>
        protected internal String[] values;
        protected internal String ctrlNumber;
        protected internal String tskId;
        protected internal int winNum;
        protected internal MGData mgd;
        protected internal char modifierKey;
        protected internal String keyCode;
        protected internal bool parkable;
        protected internal Control activeControl;
        protected internal String activeCtrlName;
        protected internal bool activeParkable;

        protected internal JSeventDetails(String type, String ctrlName, Control ctrl, String value_Renamed, String ctrlNumber, String tskId, int winNum, MGData mgd, char modifierKey, String keyCode, bool parkable, Control activeControl, String activeCtrlName, bool activeParkable)
        {
            this.type = type;
            this.ctrlName = ctrlName;
            this.ctrl = ctrl;
            this.value_Renamed = value_Renamed;
            this.ctrlNumber = ctrlNumber;
            this.tskId = tskId;
            this.winNum = winNum;
            this.mgd = mgd;
            this.modifierKey = modifierKey;
            this.keyCode = keyCode;
            this.parkable = parkable;
            this.activeControl = activeControl;
            this.activeCtrlName = activeCtrlName;
            this.activeParkable = activeParkable;

            if (type.Equals("external"))
            {
                ArrayList tokens;
                // For external events, ctrlNumber holds the argument count rather than a control
                // number, and int.Parse throws if it is not a number.
                int num = int.Parse(ctrlNumber);
                tokens = new ArrayList(num);
                int iEnd = value_Renamed.Length;
                int j = 0, k = 0; //j is end of current token, and k is its beginning
                int i = 0;
                char c;
                while (i < iEnd)
                {
                    c = value_Renamed[i];
                    if (c == ',')
                    {
                        // An empty token is stored as a single space, so "a,,b" yields "a", " ",
                        // "b".
                        if (k == j)
                            tokens.Add(" ");
                        else
                            tokens.Add(value_Renamed.Substring(k, j - k));
                        // Moves past the comma so the next token starts on the character after it.
                        k = j = j + 1;
                    }
                    else
                    {
                        j++;
                    }
                    // At the last character the open token is added; a trailing comma adds one
                    // more " ", so "a," yields "a" and " ".
                    if (++i == value_Renamed.Length)
                    {
                        if (c == ',')
                            tokens.Add(" ");
                        else
                            tokens.Add(value_Renamed.Substring(k, j - k));
                    }
                }
                XMLparser.searchAndReplace(tokens, ConstInterface.HTML_COMMA, ",");
                values = new String[num];
                i = 0;
                // Copies the first num tokens, and any tokens beyond that are dropped; values
                // missing from a shorter list stay null.
                while (i < num && i < tokens.Count)
                {
                    values[i] = (string)tokens[i];
                    i++;
                }
            }
            else
            {
                values = null;
            }
        }
    }
}
