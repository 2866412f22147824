namespace LORRARO {
    public static class Extensions {
        /// <summary>
        /// Returns the next lowest power of 2.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns></returns>
        public static int NextLowestPowerOf2(this int number) {
            // Largest power of two strictly below number: 519 gives 512, 512 gives 256, 0 and 1
            // give 0.
            number--;
            number |= number >> 1;
            number |= number >> 2;
            number |= number >> 4;
            number |= number >> 8;
            number |= number >> 16;
            number++;

            return number >> 1;
        }
    }
}
