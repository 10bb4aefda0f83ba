using System;
using System.Linq;
using System.Text;

namespace GarvoNia.Common.Util
{
    /*
    RANROT-B style generator.
    The state is held in a uint[17]. Each step combines two rotated words
    of the buffer and writes the result onto the oldest slot. The memory
    slot pointers p1, p2 are decreased by one (mod 17) after each step,
    which avoids shifting all 17 entries by one position after one turn.
    */
    public class TRanrotBGenerator
    {
        /// <summary>
        /// Buffer length; p1 and p2 wrap within 0..16.
        /// </summary>
        private const int KK = 17;		/*	order 17 long words*/
        /// <summary>
        /// Initial p2, so the two mixed slots start 10 apart and keep that gap as both step down
        /// together.
        /// </summary>
        private const int JJ = 10;
        private const int R1 = 13; /* number of left  shifts 13*/
        private const int R2 = 9;  /* number of right shifts 9*/
        //on start up after warming of, this is reset to 0
        protected int p1;
        protected int p2;	/* memory slot pointers */
        //randbuffer simulate  y[0..17] used in random generation
        //randbufcopy have 2 times KK entries
        private UInt32[] randbuffer = new UInt32[TRanrotBGenerator.KK];
        /// <summary>
        /// Holds the seeded buffer twice in a row (entries 0..16 and 17..33); Random() never reads
        /// it.
        /// </summary>
        private UInt32[] randbufcopy = new UInt32[TRanrotBGenerator.KK * 2];

        public TRanrotBGenerator(UInt32 seed)
        {
            RandomInit(seed);
        }

        //set the default seed and warm up the buffer
        private void RandomInit(UInt32 seed)
        {
            int i;
            UInt32 randbits = seed;
            for (i = 0; i < TRanrotBGenerator.KK; i++)
            {
                //this is a linear congruence generator which 
                //uses 2891336453 as multiplier and 1 as increment and 2^32 as modulo
                randbits = (2891336453U * randbits + 1);
                randbuffer[i] = randbits;
            }
            // p1 starts at the oldest slot, which is overwritten first.
            p1 = 0;
            p2 = TRanrotBGenerator.JJ;
            //use a copy, to avoid the modulo operation
            Array.Copy(randbuffer, randbufcopy, TRanrotBGenerator.KK);
            Array.Copy(randbuffer, 0, randbufcopy, TRanrotBGenerator.KK, TRanrotBGenerator.KK);

            // Nine discarded outputs mix the LCG-seeded words before the first value is returned.
            for (i = 0; i < 9; ++i)
            {
                //we don't really use the produced numbers, we just want to initiate/warm the process...
                Random();
            }
        }

        /// <summary>
        /// Rotate left by r; r must be 1..31 because a shift of 32 is masked to 0 in C#.
        /// </summary>
        private UInt32 _lrotl(UInt32 x, int r)
        {
            //UInt32 are 32 bits
            return (x << r) | (x >> (System.Runtime.InteropServices.Marshal.SizeOf(x) * 8 - r));
        }

        //apapted from the original c code
        //based on R1 = 13 and R2 = 9
        public double Random()
        {
            // The sum wraps modulo 2^32 in the default unchecked context.
            UInt32 lr = randbuffer[p1] = _lrotl(randbuffer[p2], TRanrotBGenerator.R1) + _lrotl(randbuffer[p1], TRanrotBGenerator.R2);
            if (--p1 < 0) {p1=KK-1;}
            if (--p2 < 0) {p2=KK-1;}
            // Builds an IEEE 754 double with exponent 0x3FF (value 1.0 to just under 2.0) and the
            // 32 bits of lr as the top of the mantissa; lr = 0 gives 1.0 and returns 0.
            byte[] bytes = new byte[8];
            //left half is 2^52
            UInt32 left = lr << 20;
            //right half -> decremented by 1 when convert to double see below
            UInt32 right = (lr >> 12) | 0x3FF00000;
            // GetBytes uses machine byte order, so on little-endian hardware left fills the low
            // word and right the high word.
            byte[] leftbytes = BitConverter.GetBytes(left);
            byte[] rightbytes = BitConverter.GetBytes(right);
            Array.Copy(leftbytes, bytes, leftbytes.Length);
            Array.Copy(rightbytes, 0, bytes, leftbytes.Length, rightbytes.Length);
            double ld = BitConverter.ToDouble(bytes, 0);
            //[1,2]->[0,1];  -> the first digit will always be 1 --> after decremented by 1  first digit 0!
            return ld - 1;
        }

    }
}
