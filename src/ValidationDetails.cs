/*
 * A value typed into a control, to check against the control's picture and range: evaluate gives the
 * display value, whether it is null and whether the check failed; the old value is the one to bring
 * back.
 */
using System;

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

		protected internal virtual void evaluate()
		{
			throw new NotImplementedException("ValidationDetails.evaluate: not written yet");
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
