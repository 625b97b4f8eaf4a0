/*
 * The range of a field or of a link's field: computed from its expressions before a cached
 * table is searched through it. A bound whose expression is missing or null leaves that side open.
 */
using System;

namespace browserClient
{
	internal class Range
	{
		private readonly Field fld;
		private readonly int minExpId;
		private readonly int maxExpId;
		private String min;
		private String max;

		/// <param name="minExpId_">the expression of the low bound in the field's task, -1 for none</param>
		/// <param name="maxExpId_">the expression of the high bound, -1 for none</param>
		protected internal Range(Field fld_, int minExpId_, int maxExpId_)
		{
			fld = fld_;
			minExpId = minExpId_;
			maxExpId = maxExpId_;
		}

		protected internal virtual void compute()
		{
			min = evaluate(minExpId);
			max = evaluate(maxExpId);
		}

		private String evaluate(int expId)
		{
			Expression exp = (expId < 0 ? null : fld.getTask().getExpById(expId));
			return (exp == null ? null : fld.evaluate(exp));
		}

		/// <returns> whether the record's value in the field's cached column lies between the computed bounds</returns>
		internal bool inRange(Record rec)
		{
			String val = rec.getFieldValue(fld.getCachedFldId());
			ClientManager clientManager = fld.getTask().getClientManager();
			return (min == null || compare(fld.getType(), val, min, clientManager) >= 0) &&
				(max == null || compare(fld.getType(), val, max, clientManager) <= 0);
		}

		/// <summary>
		/// Compares two values of a data type as records keep them: numbers, dates and times by their
		/// number, any other value as text without its trailing blanks; null comes first.
		/// </summary>
		internal static int compare(char type, String val1, String val2, ClientManager clientManager)
		{
			if (val1 == null || val2 == null)
				return (val1 == null ? 0 : 1) - (val2 == null ? 0 : 1);
			if (type == 'N' || type == 'D' || type == 'T')
				return NUM_TYPE.num_cmp(new NUM_TYPE(val1, clientManager), new NUM_TYPE(val2, clientManager));
			return String.CompareOrdinal(XMLparser.rtrim(val1), XMLparser.rtrim(val2));
		}
	}
}
