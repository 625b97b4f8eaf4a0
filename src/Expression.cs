/*
 * An expression of a task's expression table: its bytes as the data carries them, evaluated by
 * ExpressionEvaluator in its task, and who computes it (the client, the server or either). In the
 * data: <exp id="1" val="HEX" compute_by="C"/>, the bytes as upper-case hex.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class Expression
	{
		private const char COMPUTE_BY_CLIENT = 'C';
		private const char COMPUTE_BY_SERVER = 'S';

		private Task task;
		private sbyte[] expBytes;
		private char computeBy;
		private int id;

		/// <summary> Reads the exp tag at the parser's index as an expression of task_.</summary>
		/// <returns> the expression's id</returns>
		protected internal virtual int fillData(Task task_)
		{
			XMLparser xmlParser = task_.getClientManager().getXMLParser();
			task = task_;
			ArrayList attrs = MGData.getAttributes(xmlParser);
			for (int i = 0; i < attrs.Count; i += 2)
			{
				String attr = (String)attrs[i], val = (String)attrs[i + 1];
				if (attr.Equals(ConstInterface.MG_ATTR_ID))
					id = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_VALUE))
				{
					expBytes = new sbyte[val.Length / 2];
					for (int j = 0; j < expBytes.Length; j++)
						expBytes[j] = (sbyte)Convert.ToByte(val.Substring(2 * j, 2), 16);
				}
				else if (attr.Equals(ConstInterface.MG_ATTR_COMPUTE_BY))
					computeBy = val[0];
				else
					task.getClientManager().writeErrorToLog("in Expression.fillData(): unknown attribute: " + attr);
			}
			return id;
		}

		protected internal virtual int getId()
		{
			return id;
		}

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
