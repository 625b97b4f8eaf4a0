/*
 * A value typed into a control, to check against the control's picture and range: evaluate gives the
 * display value, whether it is null and whether the check failed; the old value is the one to bring
 * back.
 */
using System;
using System.Text;

namespace browserClient
{
	internal class ValidationDetails
	{
		private readonly ClientManager clientManager;
		private String oldValue;
		private String value;
		private String range;
		private PIC pic;
		private Control ctrl;
		private String dispValue;
		private bool isNull;
		private bool validationFailed_;

		protected internal ValidationDetails(String oldValue_, String value_, String range_, PIC pic_, Control ctrl_, ClientManager clientManager_)
		{
			oldValue = oldValue_;
			value = value_;
			range = range_;
			pic = pic_;
			ctrl = ctrl_;
			clientManager = clientManager_;
		}

		protected internal ValidationDetails(ValidationDetails vd, ClientManager clientManager_) : this(vd.oldValue, vd.value, vd.range, vd.pic, vd.ctrl, clientManager_)
		{
		}

		/// <summary>
		/// Checks the typed value against the picture and the range. A good value gives the display
		/// value through the picture; a bad one shows its message in the status line and gives back
		/// the old value. The values of check boxes and choice lists are not display text and pass.
		/// </summary>
		protected internal virtual void evaluate()
		{
			Field field = ctrl.getField();
			isNull = field != null && field.hasNullDisplayValue() && value.Trim().Equals(field.getNullDisplay().Trim());
			validationFailed_ = false;
			dispValue = value;
			if (pic == null || isNull || ctrl.getType() == 'C' || ctrl.isOptListCtrl())
				return;
			int msgId = checkPicture();
			if (msgId == 0 && !inRange())
				msgId = MsgInterface.STR_RNG_TXT;
			if (msgId != 0)
			{
				validationFailed_ = true;
				dispValue = oldValue;
				clientManager.getGUIManager().setMagicEvent(true);
				clientManager.getGUIManager().writeToStatus(clientManager.getMessageString(msgId));
				return;
			}
			DisplayConvertor displayConvertor = clientManager.getDisplayConvertor();
			int compIdx = ctrl.getTask().getCompIdx();
			dispValue = XMLparser.rtrim(displayConvertor.mg2disp(displayConvertor.disp2mg(value, range, pic, compIdx), range, pic, compIdx));
		}

		/// <returns> the id of the message for a value that the picture refuses, or 0</returns>
		private int checkPicture()
		{
			DisplayConvertor displayConvertor = clientManager.getDisplayConvertor();
			String format = pic.getFormat();
			switch (pic.getAttr())
			{
				case 'N':
					char decChar = clientManager.getEnvironment().getDecimal();
					String str = value.Trim();
					int dec = str.IndexOf(decChar);
					for (int i = 0; i < str.Length; i++)
						if (!Char.IsDigit(str[i]) && !(str[i] == decChar && i == dec) && !(str[i] == '-' && pic.isNegative() && (i == 0 || i == str.Length - 1)))
							return MsgInterface.STR_ERR_NUM;
					String wholes = (dec < 0 ? str : str.Substring(0, dec)).Replace("-", "").TrimStart('0');
					return (wholes.Length > pic.getWholes() ? MsgInterface.STR_ERR_NUM : 0);
				case 'D':
					if (!charsFit(format.IndexOf("MMM") >= 0 || format.IndexOf("WW") >= 0) || displayConvertor.a_2_date(value, format, ctrl.getTask().getCompIdx()) >= DisplayConvertor.INVALID)
						return MsgInterface.STR_ERR_DATE;
					return 0;
				case 'T':
					if (!charsFit(false) || displayConvertor.a_2_time(value, pic, false) >= DisplayConvertor.INVALID)
						return MsgInterface.STR_ERR_TIME;
					return 0;
				default:
					return 0;
			}
		}

		/// <returns> whether the value holds only digits, blanks, the picture's own chars and, where it shows names, letters</returns>
		private bool charsFit(bool names)
		{
			foreach (char c in value)
				if (!Char.IsDigit(c) && c != ' ' && pic.getFormat().IndexOf(c) < 0 && !(names && Char.IsLetter(c)))
					return false;
			return true;
		}

		/// <summary>
		/// The range is a list of values and intervals (low-high) separated by commas; a backslash
		/// makes the next char plain. An empty range, and the range of a logical (its words), take any value.
		/// </summary>
		private bool inRange()
		{
			if (range == null || range.Trim().Length == 0 || pic.getAttr() == 'B')
				return true;
			String val = toMg(value);
			StringBuilder item = new StringBuilder();
			String low = null;
			for (int i = 0; i <= range.Length; i++)
			{
				char c = (i < range.Length ? range[i] : ',');
				if (c == '\\' && i + 1 < range.Length)
					item.Append(range[++i]);
				else if (c == '-' && low == null && item.ToString().Trim().Length > 0)
				{
					low = item.ToString();
					item.Length = 0;
				}
				else if (c == ',')
				{
					String high = item.ToString();
					if (low == null ? compare(val, toMg(high)) == 0 : compare(val, toMg(low)) >= 0 && compare(val, toMg(high)) <= 0)
						return true;
					low = null;
					item.Length = 0;
				}
				else
					item.Append(c);
			}
			return false;
		}

		private String toMg(String dispVal)
		{
			return clientManager.getDisplayConvertor().disp2mg(dispVal.Trim(), range, pic, ctrl.getTask().getCompIdx());
		}

		private int compare(String mgVal1, String mgVal2)
		{
			return Range.compare(pic.getAttr(), mgVal1, mgVal2, clientManager);
		}

		protected internal virtual void setValue(String value_)
		{
			value = value_;
		}

		protected internal virtual void setOldValue(String oldValue_)
		{
			oldValue = oldValue_;
		}

		protected internal virtual String getDispValue()
		{
			return dispValue;
		}

		protected internal virtual bool getIsNull()
		{
			return isNull;
		}

		protected internal virtual bool validationFailed()
		{
			return validationFailed_;
		}
	}
}
