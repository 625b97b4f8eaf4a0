/*
 * Carries a one-char code for a record falling past the top or bottom of the view, or a failed
 * suffix, and builds the message from it.
 */
using System;
 
namespace browserClient {
	internal class RecordOutOfDataViewException:System.SystemException {
		public const char TOP = 'T';
		public const char BOTTOM = 'B';
		public const char REC_SUFFIX_FAILED = 'S';
		char type = ' ';
		
		public RecordOutOfDataViewException(char e):base
		(e == 'S'?"Record Suffix Failed":"Record out of the " + (e == 'T'?"top":"bottom") + " bound of the Data View") {
			type = e;
		}
		
		public virtual char getEnd() {
			return type;
		}
	}
}
