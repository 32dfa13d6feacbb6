/*
 * Holds one option letter from the spec string with two flags: whether it can take an argument and
 * whether it must. GetOpt keeps these in its option table and also builds them with Unknown set
 * for letters that are not in the spec.
 */
namespace EnterpriseDT.Util
{
    public class ShortOpt
    {
        private char letter;
        private bool maybeArgument;
        private bool requiresArgument;
        /// <summary>
        /// False until set after construction; only set for letters found in a bundle but absent
        /// from the spec.
        /// </summary>
        private bool unknown;

        /// <summary>
        /// RequiresArgument is meaningful only together with MaybeArgument; ParseOptions never sets
        /// it alone.
        /// </summary>
        public ShortOpt(char letter, bool maybeArgument, bool requiresArgument)
        {
            this.letter = letter;
            this.maybeArgument = maybeArgument;
            this.requiresArgument = requiresArgument;
        }

        public bool Unknown
        {
            get
            {
                return this.unknown;
            }
            set
            {
                this.unknown = value;
            }
        }

        public char Letter
        {
            get
            {
                return this.letter;
            }
        }

        public bool RequiresArgument
        {
            get
            {
                return this.requiresArgument;
            }
        }

        public bool MaybeArgument
        {
            get
            {
                return this.maybeArgument;
            }
        }
    }
}
