/*
 * The range of a field or of a link's field: computed from its expressions before a cached
 * table is searched through it.
 */
using System;

namespace browserClient
{
	internal class Range
	{
		protected internal virtual void compute()
		{
			throw new NotImplementedException("Range.compute: not written yet");
		}
	}
}
