/*
 * Reads vector values. A vector is a blob whose content is a header, the cells' type and the
 * number of cells closed by ';', followed by the cells; each cell is its length and a ';', then
 * its value, a length of -1 marking a null cell. Lengths count the bytes of the value in the ANSI
 * encoding, so they still hold after the content moves between ANSI and Unicode.
 */
using System;
using System.Text;

namespace browserClient
{
	internal class VectorType
	{
		private const String CELL_TYPES = "AMUOVNDTBL";

		private readonly String vec;
		private readonly Encoding encoding;
		private readonly char cellsAttr;
		private readonly long size;
		private readonly int cellsStart;

		internal VectorType(String vec, Encoding encoding)
		{
			this.vec = vec;
			this.encoding = encoding;
			int start = BlobType.blobPrefixLength(vec);
			cellsAttr = vec[start];
			int end = vec.IndexOf(';', start);
			size = Int64.Parse(vec.Substring(start + 1, end - start - 1));
			cellsStart = end + 1;
		}

		internal static bool validate(ExpressionEvaluator.ExpVal val)
		{
			return (val.Attr_ == 'O' || val.Attr_ == 'V') && !val.isNull_ && isVector(val.strVal_);
		}

		/// <summary> true when the blob holds a vector whose cells are of the type given</summary>
		internal static bool validateBlob(String blob, char cellsType, ClientManager clientManager)
		{
			return isVector(blob) && getCellsAttr(blob) == cellsType;
		}

		internal static char getCellsAttr(String vec)
		{
			return vec[BlobType.blobPrefixLength(vec)];
		}

		internal char getCellsAttr()
		{
			return cellsAttr;
		}

		internal long getVecSize()
		{
			return size;
		}

		/// <summary> the value of the cell at idx (1 based); null for a null cell or one out of the vector</summary>
		internal String getVecCell(int idx)
		{
			if (idx < 1 || idx > size)
				return null;
			int pos = cellsStart;
			for (int i = 1; ; i++)
			{
				int end = vec.IndexOf(';', pos);
				int len = Int32.Parse(vec.Substring(pos, end - pos));
				pos = end + 1;
				int valEnd = pos;
				for (int bytes = 0; bytes < len && valEnd < vec.Length; valEnd++)
					bytes += encoding.GetByteCount(vec.ToCharArray(valEnd, 1));
				if (i == idx)
					return (len < 0 ? null : vec.Substring(pos, valEnd - pos));
				pos = valEnd;
			}
		}

		private static bool isVector(String vec)
		{
			if (vec == null)
				return false;
			int start = BlobType.blobPrefixLength(vec);
			int end = vec.IndexOf(';', start);
			long count;
			return end > start + 1 && CELL_TYPES.IndexOf(vec[start]) >= 0 &&
				Int64.TryParse(vec.Substring(start + 1, end - start - 1), out count) && count >= 0;
		}
	}
}
