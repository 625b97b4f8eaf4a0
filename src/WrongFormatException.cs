/*
 * Carries an int format-error code, 905 when none is given.
 */
using System;

namespace browserClient {
	internal class WrongFormatException : System.SystemException {
		private int type;

		public WrongFormatException() {
			type = MsgInterface.STR_RNG_TXT;
		}

		public WrongFormatException(int type) {
			this.type = type;
		}

		protected internal virtual int getType() {
			return type;
		}
	}
}
