/*
 * The arguments of a call, an event or a link: read from the data (fillList: comma-separated
 * items, S:text a literal or E:expId an expression of the task) or given as evaluated values;
 * each argument's value by its place, and the list in a URL.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace browserClient
{
	internal class ArgumentsList
	{
		private readonly ClientManager clientManager;
		private ExpressionEvaluator.ExpVal[] vals;
		private ArrayList args; // a literal (String) or an Expression for each argument read from the data

		protected internal ArgumentsList(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		protected internal ArgumentsList(ExpressionEvaluator.ExpVal[] vals_, ClientManager clientManager_)
		{
			vals = vals_;
			clientManager = clientManager_;
		}

		protected internal virtual void fillList(String str, Task task)
		{
			args = new ArrayList();
			foreach (String item in str.Split(','))
			{
				if (item.Length < 2)
					continue;
				if (item[0] == 'S')
					args.Add(clientManager.getXMLParser().ChangeSpecial(item.Substring(2)));
				else
					args.Add(task.getExpById(XMLparser.getInt(item.Substring(2))));
			}
		}

		/// <returns> the value of argument id (0 up), an expression's as a value of expType; null for a null value</returns>
		protected internal virtual String getArgValue(int id, char expType, int expSize)
		{
			if (vals != null)
				return (vals[id].isNull_ ? null : vals[id].toMgVal());
			Expression exp = args[id] as Expression;
			return (exp == null ? (String)args[id] : exp.evaluate(expType, expSize, true, '0'));
		}

		/// <summary>
		/// The values separated by commas, each escaped for a URL. For a URL of the application server
		/// (isMagicURL) each is the type and the value as records carry it (A:text, N:hex ...); for any
		/// other URL a number, date or time is its plain number and any other value its text.
		/// </summary>
		protected internal virtual String toURL(bool isMagicURL)
		{
			StringBuilder url = new StringBuilder();
			int count = (vals != null ? vals.Length : args.Count);
			for (int i = 0; i < count; i++)
			{
				ExpressionEvaluator.ExpVal val = getArgVal(i);
				String str = "";
				if (isMagicURL)
					str = val.Attr_ + ":" + (val.isNull_ ? "" : val.toMgVal());
				else if (!val.isNull_)
					str = (val.mgNumVal_ != null ? val.mgNumVal_.to_double().ToString(CultureInfo.InvariantCulture) : val.toMgVal());
				url.Append(i > 0 ? "," : "").Append(Uri.EscapeDataString(str));
			}
			return url.ToString();
		}

		private ExpressionEvaluator.ExpVal getArgVal(int id)
		{
			if (vals != null)
				return vals[id];
			Expression exp = args[id] as Expression;
			return (exp == null ? new ExpressionEvaluator.ExpVal('A', false, (String)args[id], clientManager) : exp.evaluate(' '));
		}
	}
}
