namespace Evtenia.Management
{
    /// <summary>
    /// Design-by-contract checks used throughout the management layer.
    /// </summary>
    /// <remarks>
    /// Requires and Assert always evaluate their condition and throw a
    /// <see cref="DesignByContractException"/> when it is false; some callers do real work
    /// inside the condition, so it must never be compiled away. Ensures and Invariant are
    /// documentation only: some of them sit in the middle of a method, before the value they
    /// describe is final, so they check nothing.
    /// </remarks>
    public static class Contract
    {
        #region Checked contracts

        /// <summary>
        /// Precondition: throws <see cref="DesignByContractException"/> when the condition is false.
        /// </summary>
        public static void Requires(bool condition)
        {
            if (!condition)
            {
                throw new DesignByContractException("Precondition failed.");
            }
        }

        /// <summary>
        /// Precondition with a message: throws <see cref="DesignByContractException"/> when the
        /// condition is false.
        /// </summary>
        public static void Requires(bool condition, string message)
        {
            if (!condition)
            {
                throw new DesignByContractException("Precondition failed: " + message);
            }
        }

        /// <summary>
        /// Assertion: throws <see cref="DesignByContractException"/> when the condition is false.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                throw new DesignByContractException("Assertion failed.");
            }
        }

        /// <summary>
        /// Assertion with a message: throws <see cref="DesignByContractException"/> when the
        /// condition is false.
        /// </summary>
        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                throw new DesignByContractException("Assertion failed: " + message);
            }
        }

        #endregion

        #region Unchecked contracts

        /// <summary>
        /// Postcondition; documentation only, nothing is checked.
        /// </summary>
        public static void Ensures(bool condition)
        {
        }

        /// <summary>
        /// Postcondition with a message; documentation only, nothing is checked.
        /// </summary>
        public static void Ensures(bool condition, string message)
        {
        }

        /// <summary>
        /// Invariant; documentation only, nothing is checked.
        /// </summary>
        public static void Invariant(bool condition)
        {
        }

        /// <summary>
        /// Invariant with a message; documentation only, nothing is checked.
        /// </summary>
        public static void Invariant(bool condition, string message)
        {
        }

        /// <summary>
        /// Stands for the return value inside an <see cref="Ensures(bool)"/>; since postconditions
        /// are not checked, this is just the default of the type.
        /// </summary>
        public static T Result<T>()
        {
            return default(T);
        }

        #endregion
    }
}
