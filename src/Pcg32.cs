namespace Rng {

	/// <summary>
	/// PCG32 generator (permuted congruential generator): a 64-bit linear congruential state with
	/// multiplier 6364136223846793005 and an odd increment chosen by the stream, and a 32-bit
	/// output made by an xorshift of the high bits followed by a random rotation (XSH-RR).
	/// The same state and stream always give the same sequence.
	/// </summary>
	public class Pcg32 {

		const ulong Multiplier = 6364136223846793005UL;

		ulong state;
		ulong inc;

		public Pcg32(long initState, int initSeq) {
			inc = ((ulong)initSeq << 1) | 1UL;
			state = 0;
			next();
			state += (ulong)initState;
			next();
		}

		public uint next() {
			ulong old = state;
			state = unchecked(old * Multiplier + inc);
			uint xorshifted = (uint)(((old >> 18) ^ old) >> 27);
			int rot = (int)(old >> 59);
			return (xorshifted >> rot) | (xorshifted << (-rot & 31));
		}
	}
}
