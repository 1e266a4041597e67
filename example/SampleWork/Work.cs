namespace SampleWork
{
    public class Work
    {
        /// <summary>
        /// An even number succeeds, an odd one fails, and text that is not a number throws.
        /// </summary>
        public bool Run(string number)
        {
            return int.Parse(number) % 2 == 0;
        }
    }
}
