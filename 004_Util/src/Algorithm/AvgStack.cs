/*
 * Keeps a ring of the last MaxLength nonzero integers pushed and averages them. Zeros are dropped
 * on Push and count as empty slots in Avg, so Clear just zeroes the ring.
 */
namespace Util.Algorithm
{
    public class AvgStack
    {
        int MaxLength;
        int[] cache;
        int iter = 0;
        public AvgStack(int MaxLength = 10)
        {
            this.MaxLength = MaxLength;
            cache = new int[MaxLength];
            Clear();
        }
        public void Push(int value) {
            if (value == 0)
                return;
            cache[iter++] = value;
            if (iter >= MaxLength) iter = 0;
        }
        public int Avg() {
            int sum = 0, cnt = 0;
            for (int i = 0; i < MaxLength; i++) {
                if (cache[i] != 0) {
                    sum += cache[i];
                    cnt++;
                }
            }
            if (cnt < 1) return 0;
            // Integer division truncates: 3 and 4 give 3.
            return sum / cnt;
        }
        public void Clear() {
            for (int i = 0; i < MaxLength; i++)
                cache[i] = 0;
        }
    }
}
