/*
 * The operations of a handler; ExpressionEvaluator calls the static operUpdateVectors when a vector
 * value is assigned to a field.
 */
using System;
using System.Text;

namespace browserClient
{
	internal class Operation
	{
		/// <returns> the vector to store in the field, or null when it is no whole vector of the field's cells</returns>
		internal static String operUpdateVectors(Field field, String result, Encoding encoding)
		{
			try
			{
				VectorType vec = new VectorType(result, encoding);
				if (vec.getCellsAttr() != field.getCellsType())
					return null;
				for (int i = 1; i <= vec.getVecSize(); i++)
					vec.getVecCell(i);
			}
			catch (SystemException)
			{
				return null;
			}
			return result;
		}
	}
}
