/*
 * The prefix of blob values. A blob value is its prefix followed by its content; the prefix is
 * the content type, the cells' type when the blob holds a vector ('\0' when not) and a ';'.
 */
using System;

namespace browserClient
{
	internal class BlobType
	{
		internal const char CONTENT_TYPE_ANSI = 'A';
		internal const char CONTENT_TYPE_BINARY = 'B';
		internal const char CONTENT_TYPE_UNICODE = 'U';
		private const int PREFIX_LEN = 3;

		/// <summary> the prefix of an empty blob, without the closing ';'</summary>
		internal static String getEmptyBlobPrefix(char vecCellsType)
		{
			return "" + CONTENT_TYPE_BINARY + vecCellsType;
		}

		internal static String addDefaultBlobPrefix(String content)
		{
			return getEmptyBlobPrefix('\0') + ";" + content;
		}

		/// <summary> the length of the blob's prefix, 0 when it has none</summary>
		internal static int blobPrefixLength(String blob)
		{
			if (blob != null && blob.Length >= PREFIX_LEN && blob[PREFIX_LEN - 1] == ';' &&
				(blob[0] == CONTENT_TYPE_ANSI || blob[0] == CONTENT_TYPE_BINARY || blob[0] == CONTENT_TYPE_UNICODE))
				return PREFIX_LEN;
			return 0;
		}

		internal static String removeBlobPrefix(String blob)
		{
			return (blob == null ? null : blob.Substring(blobPrefixLength(blob)));
		}

		internal static char getContentType(String blob)
		{
			return (blobPrefixLength(blob) > 0 ? blob[0] : CONTENT_TYPE_BINARY);
		}

		/// <summary> the blob with the content type given; a value without a prefix gets one</summary>
		internal static String setContentType(String blob, char contentType)
		{
			if (blobPrefixLength(blob) == 0)
				blob = addDefaultBlobPrefix(blob);
			return contentType + blob.Substring(1);
		}

		/// <summary> the blob's prefix, including its ';', with the cells' type given</summary>
		internal static String modifyBlobPrefix(String blob, char vecCellsType)
		{
			return "" + getContentType(blob) + vecCellsType + ";";
		}
	}
}
