/*
 * The expression functions of the Japanese locale: the Japanese names of days, months and eras,
 * the year within the era, and the conversions between half and full width and between hiragana
 * and katakana.
 */
using System;
using System.Text;

namespace browserClient
{
	internal class ExpressionLocalJpn
	{
		private static readonly String[] DAY_NAMES = {"", "日曜日", "月曜日", "火曜日", "水曜日", "木曜日", "金曜日", "土曜日"};
		private static readonly String[] MONTH_NAMES = {"", "1月", "2月", "3月", "4月", "5月", "6月", "7月", "8月", "9月", "10月", "11月", "12月"};
		/// <summary> the first year of each era of UtilDateJpn, and the era's letter, first char and name</summary>
		private static readonly int[] ERA_START_YEARS = {1868, 1912, 1926, 1989, 2019};
		private static readonly String[,] ERA_NAMES = {{"M", "明", "明治"}, {"T", "大", "大正"}, {"S", "昭", "昭和"}, {"H", "平", "平成"}, {"R", "令", "令和"}};
		/// <summary> the full width forms of the half width katakana from HALF_KANA_FIRST on</summary>
		private const String FULL_KANA = "。「」、・ヲァィゥェォャュョッーアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワン゛゜";
		/// <summary> the kana whose voiced form is the next char, and those whose semi-voiced form is the second next</summary>
		private const String VOICED_KANA = "カキクケコサシスセソタチツテトハヒフヘホ";
		private const String SEMI_VOICED_KANA = "ハヒフヘホ";
		private const char HALF_KANA_FIRST = '\uFF61';
		private const char HALF_VOICED = '\uFF9E';
		private const char HALF_SEMI_VOICED = '\uFF9F';
		private const int WIDE_OFFSET = 0xFEE0;
		private const int KATAKANA_OFFSET = 0x60;

		private readonly ExpressionEvaluator evaluator;
		private readonly ClientManager clientManager;

		internal ExpressionLocalJpn(ExpressionEvaluator evaluator, ClientManager clientManager)
		{
			this.evaluator = evaluator;
			this.clientManager = clientManager;
		}

		internal void eval_op_jcdow(ExpressionEvaluator.ExpVal resVal, NUM_TYPE date, DisplayConvertor displayConvertor)
		{
			if (date == null)
			{
				evaluator.setNull(resVal, 'A');
				return;
			}
			resVal.Attr_ = 'A';
			resVal.strVal_ = DAY_NAMES[breakDate(date, displayConvertor).dow];
		}

		/// <summary> the name of the day of the week numbered val1, 1 being Sunday</summary>
		internal void eval_op_jndow(ExpressionEvaluator.ExpVal resVal, ExpressionEvaluator.ExpVal val1, DisplayConvertor displayConvertor)
		{
			if (val1.mgNumVal_ == null)
				evaluator.setNull(resVal, 'A');
			else
				eval_op_jcdow(resVal, evaluator.mul_add(val1.mgNumVal_, 0, 6), displayConvertor);
		}

		/// <summary> the name of the month numbered val1</summary>
		internal void eval_op_jmonth(ExpressionEvaluator.ExpVal resVal, ExpressionEvaluator.ExpVal val1, DisplayConvertor displayConvertor)
		{
			if (val1.mgNumVal_ == null)
			{
				evaluator.setNull(resVal, 'A');
				return;
			}
			resVal.Attr_ = 'A';
			resVal.strVal_ = MONTH_NAMES[breakDate(evaluator.mul_add(val1.mgNumVal_, 31, -30), displayConvertor).month];
		}

		internal void eval_op_jyear(ExpressionEvaluator.ExpVal resVal, ExpressionEvaluator.ExpVal val1)
		{
			evaluator.eval_op_date_brk(resVal, val1.mgNumVal_, 4);
		}

		/// <summary> the era of the date: by its letter when mode is 1, its first char when 2, its name when 3 or more</summary>
		internal void eval_op_jgengo(ExpressionEvaluator.ExpVal resVal, NUM_TYPE date, NUM_TYPE mode, DisplayConvertor displayConvertor)
		{
			if (date == null || mode == null)
			{
				evaluator.setNull(resVal, 'A');
				return;
			}
			DisplayConvertor.DateBreakParams p = breakDate(date, displayConvertor);
			int era = Array.IndexOf(ERA_START_YEARS, p.year - clientManager.getUtilDateJpn().date_jpn_year_ofs(p.year, p.doy) + 1);
			int form = Math.Min(mode.NUM_2_LONG(), 3);
			resVal.Attr_ = 'A';
			resVal.strVal_ = (era < 0 || form < 1 ? "" : ERA_NAMES[era, form - 1]);
		}

		/// <summary> full width letters, digits, signs and kana (hiragana too) to half width</summary>
		internal String eval_op_han(String str)
		{
			StringBuilder res = new StringBuilder();
			foreach (char ch in str)
			{
				char c = (isHiragana(ch) ? (char)(ch + KATAKANA_OFFSET) : ch);
				if (c > '\uFF00' && c < '\uFF5F')
					res.Append((char)(c - WIDE_OFFSET));
				else if (c == '\u3000')
					res.Append(' ');
				else if (FULL_KANA.IndexOf(c) >= 0)
					res.Append(halfKana(c));
				else if (c == 'ヴ')
					res.Append(halfKana('ウ')).Append(HALF_VOICED);
				else if (VOICED_KANA.IndexOf((char)(c - 1)) >= 0)
					res.Append(halfKana((char)(c - 1))).Append(HALF_VOICED);
				else if (SEMI_VOICED_KANA.IndexOf((char)(c - 2)) >= 0)
					res.Append(halfKana((char)(c - 2))).Append(HALF_SEMI_VOICED);
				else
					res.Append(ch);
			}
			return res.ToString();
		}

		/// <summary> half width letters, digits, signs and kana to full width; mode 1 gives the kana as hiragana</summary>
		internal String eval_op_zens(String str, int mode)
		{
			StringBuilder res = new StringBuilder();
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				char next = (i + 1 < str.Length ? str[i + 1] : ' ');
				if (c > ' ' && c <= '~')
					c = (char)(c + WIDE_OFFSET);
				else if (c == ' ')
					c = '\u3000';
				else if (c >= HALF_KANA_FIRST && c <= HALF_SEMI_VOICED)
				{
					c = FULL_KANA[c - HALF_KANA_FIRST];
					if (next == HALF_VOICED && (VOICED_KANA.IndexOf(c) >= 0 || c == 'ウ'))
					{
						c = (c == 'ウ' ? 'ヴ' : (char)(c + 1));
						i++;
					}
					else if (next == HALF_SEMI_VOICED && SEMI_VOICED_KANA.IndexOf(c) >= 0)
					{
						c = (char)(c + 2);
						i++;
					}
					if (mode == 1 && isKatakana(c))
						c = (char)(c - KATAKANA_OFFSET);
				}
				res.Append(c);
			}
			return res.ToString();
		}

		/// <summary> hiragana to katakana, or katakana to hiragana when mode is 1</summary>
		internal String eval_op_zkana(String str, int mode)
		{
			StringBuilder res = new StringBuilder(str);
			for (int i = 0; i < res.Length; i++)
			{
				if (mode == 1 && isKatakana(res[i]))
					res[i] = (char)(res[i] - KATAKANA_OFFSET);
				else if (mode != 1 && isHiragana(res[i]))
					res[i] = (char)(res[i] + KATAKANA_OFFSET);
			}
			return res.ToString();
		}

		private DisplayConvertor.DateBreakParams breakDate(NUM_TYPE date, DisplayConvertor displayConvertor)
		{
			DisplayConvertor.DateBreakParams p = displayConvertor.getNewDateBreakParams();
			displayConvertor.date_break_datemode(p, date.NUM_2_LONG(), true, 0);
			return p;
		}

		private static char halfKana(char fullKana)
		{
			return (char)(HALF_KANA_FIRST + FULL_KANA.IndexOf(fullKana));
		}

		private static bool isHiragana(char c)
		{
			return (c >= 'ぁ' && c <= 'ゖ') || c == 'ゝ' || c == 'ゞ';
		}

		private static bool isKatakana(char c)
		{
			return (c >= 'ァ' && c <= 'ヶ') || c == 'ヽ' || c == 'ヾ';
		}
	}
}
