/*
 * The client's decimal number. Its one form, here, in the expressions' bytes and (as upper-case hex
 * of its first significant-size bytes) in the records' XML, is NUM_SIZE bytes, missing ones zero:
 * - standard: byte 0 is 0 for zero, else 0x80 for a negative number or'ed with the exponent + 64;
 *   then the digits, two to a byte as packed decimal, most significant first; the value is
 *   0.d1d2d3... times 100 to the exponent (123.45 is 42 01 23 45, -0.5 is C0 50).
 * - long: byte 0 is 0xFF and bytes 1-4 a 32-bit integer, high byte first.
 * Arithmetic runs in System.Decimal and keeps the Environment's significant size.
 */
using System;
using System.Globalization;
using System.Text;
namespace browserClient
{
	internal class NUM_TYPE
	{
		private const int NUM_SIZE = 20;
		private const int EXP_BIAS = 64;
		private const sbyte LONG_FLAG = -1;
		private const long RAND_MOD = 2147483647;
		private const long RAND_MUL = 16807;
		
		internal sbyte[] data_ = new sbyte[NUM_SIZE];
		private readonly ClientManager clientManager;
		
		protected internal NUM_TYPE(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}
		
		protected internal NUM_TYPE(NUM_TYPE num, ClientManager clientManager_) : this(num.data_, clientManager_)
		{
		}
		
		protected internal NUM_TYPE(sbyte[] bytes, ClientManager clientManager_) : this(bytes, 0, bytes.Length, clientManager_)
		{
		}
		
		protected internal NUM_TYPE(sbyte[] bytes, int pos, int len, ClientManager clientManager_) : this(clientManager_)
		{
			Array.Copy(bytes, pos, data_, 0, Math.Min(len, NUM_SIZE));
		}
		
		/// <summary>From the hex text of a record; text that is not hex throws FormatException.</summary>
		protected internal NUM_TYPE(String hex, ClientManager clientManager_) : this(clientManager_)
		{
			for (int i = 0; i < hex.Length / 2 && i < NUM_SIZE; i++)
				data_[i] = (sbyte) Convert.ToByte(hex.Substring(2 * i, 2), 16);
		}
		
		/// <summary>
		/// From a text shown through the picture: its digits, the decimal separator and a minus sign,
		/// rounded to the picture's decimals.
		/// </summary>
		protected internal NUM_TYPE(String str, PIC pic, ClientManager clientManager_, int compIdx) : this(clientManager_)
		{
			char decChar = clientManager.getEnvironment().getDecimal();
			StringBuilder plain = new StringBuilder("0");
			foreach (char c in str)
				if (c >= '0' && c <= '9')
					plain.Append(c);
				else if (c == decChar && plain.ToString().IndexOf('.') < 0)
					plain.Append('.');
			decimal val = Decimal.Parse(plain.ToString(), CultureInfo.InvariantCulture);
			setDecimal(rounded(str.IndexOf('-') >= 0 ? -val : val, pic.getDec(), false));
		}
		
		private NUM_TYPE(decimal val, ClientManager clientManager_) : this(clientManager_)
		{
			setDecimal(val);
		}
		
		private int longVal()
		{
			return ((data_[1] & 0xFF) << 24) | ((data_[2] & 0xFF) << 16) | ((data_[3] & 0xFF) << 8) | (data_[4] & 0xFF);
		}
		
		private decimal toDecimal()
		{
			if (NUM_IS_LONG())
				return longVal();
			int last = NUM_SIZE - 1, n;
			decimal val = 0;
			while (last > 0 && data_[last] == 0)
				last--;
			if (last == 0)
				return 0;
			// System.Decimal holds 28 digits: 14 bytes of them
			for (n = 0; n < Math.Min(last, 14); n++)
				val = val * 100 + ((data_[n + 1] >> 4) & 0xF) * 10 + (data_[n + 1] & 0xF);
			for (int e = (data_[0] & 0x7F) - EXP_BIAS - n; e != 0; e += (e > 0 ? -1 : 1))
				val *= (e > 0 ? 100m : 0.01m);
			return (data_[0] & 0x80) != 0 ? -val : val;
		}
		
		private void setDecimal(decimal val)
		{
			int maxBytes = Math.Min(clientManager.getEnvironment().getSignificantNumSize(), NUM_SIZE) - 1;
			String str = Math.Abs(val).ToString(CultureInfo.InvariantCulture);
			int dot = str.IndexOf('.');
			String whole = (dot < 0 ? str : str.Substring(0, dot));
			String frac = (dot < 0 ? "" : str.Substring(dot + 1));
			String digits = (whole.Length % 2 == 1 ? "0" : "") + whole + frac + (frac.Length % 2 == 1 ? "0" : "");
			int exp = (whole.Length + 1) / 2;
			while (digits.StartsWith("00"))
			{
				digits = digits.Substring(2);
				exp--;
			}
			while (digits.EndsWith("00"))
				digits = digits.Substring(0, digits.Length - 2);
			if (digits.Length > 0 && digits.Length / 2 > maxBytes)
			{
				setDecimal(rounded(val, 2 * (maxBytes - exp), false));
				return;
			}
			data_ = new sbyte[NUM_SIZE];
			if (digits.Length == 0)
				return;
			data_[0] = (sbyte) ((val < 0 ? 0x80 : 0) | (exp + EXP_BIAS));
			for (int i = 0; i < digits.Length / 2; i++)
				data_[i + 1] = (sbyte) (((digits[2 * i] - '0') << 4) | (digits[2 * i + 1] - '0'));
		}
		
		/// <summary>The value rounded (or truncated) to dec decimals; a negative dec rounds tens, hundreds ...</summary>
		private static decimal rounded(decimal val, int dec, bool trunc)
		{
			decimal factor = 1;
			if (dec >= ((Decimal.GetBits(val)[3] >> 16) & 0xFF))
				return val;
			for (int i = Math.Max(dec, -28); i < 0; i++)
				factor /= 10;
			for (int i = 0; i < dec; i++)
				factor *= 10;
			val *= factor;
			return (trunc ? Decimal.Truncate(val) : Math.Round(val, MidpointRounding.AwayFromZero)) / factor;
		}
		
		protected internal virtual bool NUM_IS_LONG()
		{
			return data_[0] == LONG_FLAG;
		}
		
		protected internal virtual void NUM_4_LONG(int num)
		{
			data_ = new sbyte[NUM_SIZE];
			data_[0] = LONG_FLAG;
			for (int i = 1; i <= 4; i++)
				data_[i] = (sbyte) (num >> (32 - 8 * i));
		}
		
		protected internal virtual int NUM_2_LONG()
		{
			return (NUM_IS_LONG() ? longVal() : (int) Decimal.Truncate(toDecimal()));
		}
		
		/// <summary>The value as an unsigned number: a negative one gives 0.</summary>
		protected internal virtual int NUM_2_ULONG()
		{
			return Math.Max(NUM_2_LONG(), 0);
		}
		
		protected internal virtual void num_4_std_long()
		{
			setDecimal(toDecimal());
		}
		
		/// <summary>From plain text such as "16" or "-1.5".</summary>
		protected internal virtual void num_4_a_std(String str)
		{
			setDecimal(Decimal.Parse(str, NumberStyles.Float, CultureInfo.InvariantCulture));
		}
		
		protected internal virtual void NUM_SET_ZERO()
		{
			data_ = new sbyte[NUM_SIZE];
		}
		
		protected internal virtual void NUM_ZERO()
		{
			NUM_SET_ZERO();
		}
		
		protected internal virtual bool num_is_zero()
		{
			return toDecimal() == 0;
		}
		
		protected internal virtual bool num_is_neg()
		{
			return toDecimal() < 0;
		}
		
		protected internal virtual void num_neg()
		{
			setDecimal(-toDecimal());
		}
		
		protected internal virtual void num_abs()
		{
			setDecimal(Math.Abs(toDecimal()));
		}
		
		/// <summary>Keeps the last wholes digits of the integer part.</summary>
		protected internal virtual void num_fix(int wholes)
		{
			decimal val = toDecimal(), factor = 1;
			for (int i = 0; i < Math.Min(wholes, 28); i++)
				factor *= 10;
			setDecimal(val - Decimal.Truncate(val / factor) * factor);
		}
		
		protected internal virtual void num_trunc(int decs)
		{
			setDecimal(rounded(toDecimal(), decs, true));
		}
		
		protected internal virtual void round(int decs)
		{
			setDecimal(rounded(toDecimal(), decs, false));
		}
		
		/// <summary>Rounds to a multiple of 10 to the given power.</summary>
		protected internal virtual void dbRound(int wholes)
		{
			setDecimal(rounded(toDecimal(), -wholes, false));
		}
		
		protected internal virtual double to_double()
		{
			return (double) toDecimal();
		}
		
		/// <summary>
		/// The text through the picture: its decimals, rounded, right-aligned in the mask's length; a
		/// number that does not fit the picture's wholes (or is negative where it allows no sign) shows
		/// as asterisks.
		/// </summary>
		protected internal virtual String to_a(PIC pic)
		{
			decimal val = rounded(toDecimal(), pic.getDec(), false);
			String str = Math.Abs(val).ToString("F" + pic.getDec(), CultureInfo.InvariantCulture);
			int dot = str.IndexOf('.');
			String whole = (dot < 0 ? str : str.Substring(0, dot));
			if (whole == "0" && pic.getWholes() == 0)
				whole = "";
			if (whole.Length > pic.getWholes() || (val < 0 && !pic.isNegative()))
				return new String('*', pic.getMaskLength());
			str = (val < 0 ? "-" : "") + whole + (dot < 0 ? "" : clientManager.getEnvironment().getDecimal() + str.Substring(dot + 1));
			return str.PadLeft(pic.getMaskLength());
		}
		
		protected internal virtual String toDisplayValue(PIC pic)
		{
			return to_a(pic);
		}
		
		/// <summary>The hex text of the first significant-size bytes, as records carry it.</summary>
		protected internal virtual String toXMLrecord()
		{
			int size = Math.Min(clientManager.getEnvironment().getSignificantNumSize(), NUM_SIZE);
			StringBuilder hex = new StringBuilder(2 * size);
			for (int i = 0; i < size; i++)
				hex.Append(((byte) data_[i]).ToString("X2"));
			return hex.ToString();
		}
		
		protected internal static int num_cmp(NUM_TYPE num1, NUM_TYPE num2)
		{
			return Decimal.Compare(num1.toDecimal(), num2.toDecimal());
		}
		
		protected internal static NUM_TYPE add(NUM_TYPE num1, NUM_TYPE num2)
		{
			return (num1 == null || num2 == null ? null : new NUM_TYPE(num1.toDecimal() + num2.toDecimal(), num1.clientManager));
		}
		
		protected internal static NUM_TYPE sub(NUM_TYPE num1, NUM_TYPE num2)
		{
			return (num1 == null || num2 == null ? null : new NUM_TYPE(num1.toDecimal() - num2.toDecimal(), num1.clientManager));
		}
		
		protected internal static NUM_TYPE mul(NUM_TYPE num1, NUM_TYPE num2)
		{
			return (num1 == null || num2 == null ? null : new NUM_TYPE(num1.toDecimal() * num2.toDecimal(), num1.clientManager));
		}
		
		/// <summary>Division; by zero it gives zero.</summary>
		protected internal static NUM_TYPE div(NUM_TYPE num1, NUM_TYPE num2)
		{
			if (num1 == null || num2 == null)
				return null;
			return new NUM_TYPE(num2.num_is_zero() ? 0 : num1.toDecimal() / num2.toDecimal(), num1.clientManager);
		}
		
		/// <summary>The remainder, with the sign of num1; by zero it gives zero.</summary>
		protected internal static NUM_TYPE mod(NUM_TYPE num1, NUM_TYPE num2)
		{
			if (num1 == null || num2 == null)
				return null;
			return new NUM_TYPE(num2.num_is_zero() ? 0 : num1.toDecimal() % num2.toDecimal(), num1.clientManager);
		}
		
		/// <summary>A result of the math functions; null where it is no finite number in Decimal's range.</summary>
		private static NUM_TYPE fromDouble(double val, ClientManager clientManager_)
		{
			if (Double.IsNaN(val) || Math.Abs(val) >= (double) Decimal.MaxValue)
				return null;
			return new NUM_TYPE((decimal) val, clientManager_);
		}
		
		protected internal static NUM_TYPE eval_op_abs(NUM_TYPE num)
		{
			return (num == null ? null : new NUM_TYPE(Math.Abs(num.toDecimal()), num.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_pwr(NUM_TYPE num1, NUM_TYPE num2)
		{
			return (num1 == null || num2 == null ? null : fromDouble(Math.Pow(num1.to_double(), num2.to_double()), num1.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_log(NUM_TYPE num)
		{
			return (num == null ? null : fromDouble(Math.Log(num.to_double()), num.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_exp(NUM_TYPE num)
		{
			return (num == null ? null : fromDouble(Math.Exp(num.to_double()), num.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_sin(NUM_TYPE num)
		{
			return (num == null ? null : fromDouble(Math.Sin(num.to_double()), num.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_cos(NUM_TYPE num)
		{
			return (num == null ? null : fromDouble(Math.Cos(num.to_double()), num.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_tan(NUM_TYPE num)
		{
			return (num == null ? null : fromDouble(Math.Tan(num.to_double()), num.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_asin(NUM_TYPE num)
		{
			return (num == null ? null : fromDouble(Math.Asin(num.to_double()), num.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_acos(NUM_TYPE num)
		{
			return (num == null ? null : fromDouble(Math.Acos(num.to_double()), num.clientManager));
		}
		
		protected internal static NUM_TYPE eval_op_atan(NUM_TYPE num)
		{
			return (num == null ? null : fromDouble(Math.Atan(num.to_double()), num.clientManager));
		}
		
		/// <summary>
		/// The next number of the client's random series, between 0 and 1 (a multiplicative
		/// congruential generator kept in ClientManager, first seeded from the clock); a non-zero
		/// num seeds the series anew.
		/// </summary>
		protected internal static NUM_TYPE eval_op_rand(NUM_TYPE num)
		{
			if (num == null)
				return null;
			ClientManager cm = num.clientManager;
			if (!cm.getRand_initialized())
			{
				cm.setRand_mod(new NUM_TYPE((decimal) RAND_MOD, cm));
				cm.setRand_mul(new NUM_TYPE((decimal) RAND_MUL, cm));
				cm.setRand_seed(new NUM_TYPE((decimal) (DateTime.Now.Ticks % (RAND_MOD - 1) + 1), cm));
				cm.setRand_initialized();
			}
			if (!num.num_is_zero())
			{
				NUM_TYPE seed = mod(eval_op_abs(num), cm.getRand_mod());
				seed.num_trunc(0);
				cm.setRand_seed(seed.num_is_zero() ? new NUM_TYPE(1m, cm) : seed);
			}
			cm.setRand_seed(mod(mul(cm.getRand_seed(), cm.getRand_mul()), cm.getRand_mod()));
			return div(cm.getRand_seed(), cm.getRand_mod());
		}
		
		/// <summary>A non-negative hash of the bytes.</summary>
		protected internal static long hash_str_new(sbyte[] str, ClientManager clientManager_)
		{
			long hash = 0;
			foreach (sbyte b in str)
				hash = (hash * 31 + (b & 0xFF)) % RAND_MOD;
			return hash;
		}
	}
}
