/*
 * Packs a span of chars into groups of eight items, each group led by a flag char whose bits mark
 * each item as a literal char or a two-char reference to an earlier run in a 4096-slot ring
 * buffer, and unpacks such a stream again. compress keeps window positions in binary search trees
 * that insert_node and delete_node update as the window slides, to find the longest earlier run.
 * Both directions first reset the shared text_buffer_, so references resolve to the same contents.
 */
using System;

namespace browserClient {
	internal class Compressor {
		internal const int THRESHOLD = 2;
		internal const int N = 4096;
		internal const int F = 18;
		/// <summary>
		/// Marks an empty tree link; positions run 0..N-1, so N never names a real node.
		/// </summary>
		internal const int NIL = N;
		internal const int BLANK = 0;
		public virtual char[] compress(char[] in_Renamed, int begOff, int endOff) {
			// Worst case is all literals: one flag char per eight chars, so 16 input chars need at
			// most 18 plus 2 spare.
			char[] out_Renamed = new char[(endOff - begOff + 1) * 9 / 8 + 2];
			int i, len, r, lastAcc, s, bufSiz;
			int outPtr = 0;
			int mask;
			char c;
			char[] codeBuf = new char[17];
			
			// endOff is inclusive; an empty range returns null.
			endOff++;
			
			if (begOff >= endOff)
				return null;
			
			init_tree();
			codeBuf[0] = (char) (0);
			bufSiz = 1;
			mask = 1;
			s = 0;
			// r is where the lookahead starts and s, always N-F behind it, is the oldest slot that
			// gets dropped.
			r = N - F;
			init_ring_buffer();
			
			for (len = 0; len < F; len++) {
				if (begOff == endOff) break;
				text_buffer_[text_ptr_ + r + len] = in_Renamed[begOff++];
					
			}
			
			// Inserts the F blank positions before r, then r itself, which leaves the match for
			// the first lookahead.
			for (i = 1; i <= F; i++)insert_node(r - i);
			insert_node(r);

			do {
				// Near the end of input the lookahead is shorter than F, so a match may not run
				// past it.
				if (match_length_ > len)match_length_ = len;

				if (match_length_ <= THRESHOLD) {
					match_length_ = 1;
					codeBuf[0] = (char)((int)codeBuf[0] | mask);
					codeBuf[bufSiz++] = text_buffer_[text_ptr_ + r];
				} else {
					codeBuf[bufSiz++] = (char) match_position_;
					// Lengths 3..18 fit four bits as length minus 3: length 10 stores 7, and the
					// high nibble holds bits 8..11 of the position.
					codeBuf[bufSiz++] = (char) (((match_position_ >> 4) & 0xF0) | (match_length_ - (THRESHOLD + 1)));

				}

				// mask 128 means eight items are in codeBuf (17 chars: one flag plus at most
				// sixteen), so the group is flushed.
				if ((mask >> 7) != 0) {
					for (i = 0; i < bufSiz; i++) {
						out_Renamed[outPtr++] = codeBuf[i];
					}
					codeBuf[0] = (char) (0);
					bufSiz = 1;
					mask = 1;
				} else
					mask = mask << 1;
				
				lastAcc = match_length_;
				for (i = 0; i < lastAcc; i++) {
					if (begOff == endOff) break;
					
					c = in_Renamed[begOff++];
					delete_node(s);
					text_buffer_[text_ptr_ + s] = c;
					// Copies the first F-1 slots past the end so comparisons of up to F chars
					// never wrap.
					if (s < F - 1)text_buffer_[text_ptr_ + s + N] = c;
					s = (s + 1) & (N - 1);
					r = (r + 1) & (N - 1);
					insert_node(r);
				}
				// Input is used up; the window still advances, shrinking len until the loop ends.
				while (i++ < lastAcc) {
					delete_node(s);

					s = (s + 1) & (N - 1);
					r = (r + 1) & (N - 1);
					if ((--len) != 0) insert_node(r);

				}
			}
			while (len > 0);

			for (i = 0; i < bufSiz; i++) {
				out_Renamed[outPtr++] = codeBuf[i];

			}

			char[] comp = new char[outPtr];
			Array.Copy(out_Renamed, 0, comp, 0, outPtr);
			return comp;
		}

		public virtual char[] deCompress(char[] in_Renamed, int begOff, int endOff) {
			int i;
			char c;
			int r;
			int flags;
			int source_ptr = endOff - begOff;
			int out_ptr = 0;
			
			char[] out_Renamed = new char[source_ptr];
			endOff++;
			
			
			reset_text_ptr();
			init_ring_buffer();
			r = N - F;
			flags = 0;
			char [] grown;
			while (true) {
				// Loading a flag char sets the high byte to ones; after eight shifts bit 8 is zero
				// again, so a new flag char is read every eight items.
				if (((flags = flags >> 1) & 256) == 0) {
					if (begOff >= endOff)
						break; //EOF
					c = in_Renamed[begOff++];
					flags = c | 0xff00; /* uses higher byte cleverly */
				} /* to count eight */
				if ((flags & 1) != 0) {
					if (begOff >= endOff)
						break;
					c = in_Renamed[begOff++];
					out_Renamed[out_ptr++] = c;
					// The array length stays a multiple of source_ptr, so this grows it whenever
					// one free slot is left, before any later write.
					if ((out_ptr + 1) % source_ptr == 0) {
						grown = new char[out_Renamed.Length + source_ptr];
						Array.Copy(out_Renamed, 0, grown, 0, out_Renamed.Length);
						out_Renamed = grown;
					}
					text_buffer_[text_ptr_ + r++] = c;
					r &= (N - 1);
				} else {
					if (begOff + 1 >= endOff)
						break;
					i = in_Renamed[begOff++];
					int j = in_Renamed[begOff++];
					i |= ((j & 0xF0) << 4);
					i &= (N - 1);
					// Stored 7 gives j = 9; the while loop runs for j 9..0, copying 10 chars.
					j = (j & 0x0F) + THRESHOLD;
					while (j-- >= 0) {
						c = text_buffer_[text_ptr_ + i++];
						i &= (N - 1);
						out_Renamed[out_ptr++] = c;
						
						if ((out_ptr + 1) % source_ptr == 0) {
							grown = new char[out_Renamed.Length + source_ptr];
							Array.Copy(out_Renamed, 0, grown, 0, out_Renamed.Length);
							out_Renamed = grown;
						}
						text_buffer_[text_ptr_ + r++] = c;
						r &= (N - 1);
					}
				}
			}
			char[] decomp = new char[out_ptr];
			Array.Copy(out_Renamed, 0, decomp, 0, out_ptr);
			return decomp;
		}
		private void reset_text_ptr() {
			text_ptr_ = 0;
		}

		private void init_ring_buffer() {
			int i = N - F;
			int ptr = text_ptr_;
			
			// Fills slots 0..N-F-1 with BLANK; references into this region give BLANK chars in
			// both directions.
			while ((i--) != 0) {
				text_buffer_[ptr] = Convert.ToChar(BLANK);
				ptr++;
			}
		}
		
		private int text_ptr_;
		private int match_position_;
		private int match_length_;

		private char[] text_buffer_ = new char[N + F - 1];

		/* left children */
		private int[] lson_ = new int[N + 1];

		/* right children and roots, one root for each char value */
		private int[] rson_ = new int[N + 1 + 65536];

		/* parents */
		private int[] dad_ = new int[N + 1];

		private void insert_node(int r) {
			int p;
			int cmp_res = 1;
			int i;
			int key_ptr = text_ptr_ + r;
			// Each tree is rooted at N+1 plus the first char of the key, the roots init_tree
			// clears.
			p = N + 1 + text_buffer_[key_ptr];
			rson_[r] = lson_[r] = NIL;
			match_length_ = 0;
			
			while (true) {
				if (cmp_res >= 0) {
					if (rson_[p] != NIL)
						p = rson_[p];
					else {
						rson_[p] = r;
						dad_[r] = p;
						return;
					}
				} else {
					if (lson_[p] != NIL)
						p = lson_[p];
					else {
						lson_[p] = r;
						dad_[r] = p;
						return;
					}
				}
				for (i = 1; i < F; i++) {
					if ((cmp_res = text_buffer_[key_ptr + i] - text_buffer_[text_ptr_ + p + i]) != 0)break;
				}
				if (i > match_length_) {
					match_position_ = p;
					// A full F-char match ends the search, and the new position then replaces the
					// old node p.
					if ((match_length_ = i) >= F) break;
				}
			}
			dad_[r] = dad_[p];
			lson_[r] = lson_[p];
			rson_[r] = rson_[p];
			dad_[lson_[p]] = r;
			dad_[rson_[p]] = r;
			if (rson_[dad_[p]] == p) rson_[dad_[p]] = r;
			else lson_[dad_[p]] = r;
			dad_[p] = NIL;

			/* remove p */
		}
		
		private void delete_node(int p) {
			int r;
			
			if (dad_[p] == NIL)return; /* not registered */
			if (rson_[p] == NIL) r = lson_[p];
			else if (lson_[p] == NIL) r = rson_[p];
			else {
				// With two children, the rightmost node of the left subtree takes p's place.
				r = lson_[p];

				if (rson_[r] != NIL) {
					do {
						r = rson_[r];
					}while (rson_[r] != NIL);
					rson_[dad_[r]] = lson_[r];
					dad_[lson_[r]] = dad_[r];
					lson_[r] = lson_[p];
					dad_[lson_[p]] = r;
				}
				rson_[r] = rson_[p];
				dad_[rson_[p]] = r;
			}
			dad_[r] = dad_[p];
			if (rson_[dad_[p]] == p) rson_[dad_[p]] = r;
			else lson_[dad_[p]] = r;
			dad_[p] = NIL;
		}
		
		private void init_tree() {
			/* initialize trees */
			int i;
			
			for (i = N + 1; i <= N + 65536; i++) rson_[i] = NIL;
			/* root */
			for (i = 0; i < N; i++) dad_[i] = NIL; /* node */
		}
	}
}
