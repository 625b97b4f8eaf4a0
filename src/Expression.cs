/*
 * An expression of a task's expression table: its bytes as the data carries them, evaluated by
 * ExpressionEvaluator in its task, and who computes it (the client, the server or either).
 */
using System;

namespace browserClient
{
	internal class Expression
	{
		private const char COMPUTE_BY_CLIENT = 'C';
		private const char COMPUTE_BY_SERVER = 'S';

		private Task task;
		private sbyte[] expBytes;
		private char computeBy;

		protected internal virtual ExpressionEvaluator.ExpVal evaluate(char expType)
		{
			return ExpressionEvaluator.eval(expBytes, expType, task);
		}

		/// <returns> the result as a value of type expType, text cut to length, a blob with the
		/// content and cells' type given; null when the result is null</returns>
		protected internal virtual String evaluate(char expType, int length, bool contentUnicode, char cellsType)
		{
			ExpressionEvaluator.ExpVal val = evaluate(expType);
			if (val == null || val.isNull_)
				return null;
			String res = task.getClientManager().getXMLParser().copyAndCheckBlobPrefix(val.toMgVal(), val.Attr_,
				val.isContentUnicode, expType, contentUnicode, cellsType);
			if (ExpressionEvaluator.StorageFldAlphaOrUnicode(expType) && res != null && res.Length > length)
				res = res.Substring(0, length);
			return res;
		}

		protected internal virtual bool computedByClientOnly()
		{
			return computeBy == COMPUTE_BY_CLIENT;
		}

		protected internal virtual bool computedByServerOnly()
		{
			return computeBy == COMPUTE_BY_SERVER;
		}
	}
}
