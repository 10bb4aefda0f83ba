using System;

namespace GarvoNia.Common.Util
{
    /*
     * Base class for different exceptions which can later
     * be replaced by enums
     */
    public class ExceptionsFactory
    {
        /// <summary>
        /// Only a container for the nested exception types; it holds no state.
        /// </summary>
        public ExceptionsFactory()
        {
        }

        /* Used to indicate that a .DAT file is empty or otherwise
         * incorrect.
         */
        public class DataPointException : Exception
        {
            /// <summary>
            /// All nested exceptions offer only the parameterless and message constructors, so an
            /// inner exception cannot be attached.
            /// </summary>
            public DataPointException()
                : base()
            {
            }

            public DataPointException(String message)
                : base(message)
            {
            }
        }


        /* Use to indicate that a run has failed e.g. chamber not stable
         */
        public class RunFailedException : Exception
        {
            /// <summary>
            /// Thrown when a run fails; callers can tell it apart from RunAbortException by type
            /// alone.
            /// </summary>
            public RunFailedException()
                : base()
            {
            }

            public RunFailedException(String message)
                : base(message)
            {
            }
        }


        /* This exception is used to indicate that the
         * a run has been aborted e.H. either automatically
         * (errors on pump) or intentionally be the operator
         */
        public class RunAbortException : Exception
        {
            public RunAbortException()
                : base()
            {
            }

            public RunAbortException(String message)
                : base(message)
            {
            }
        }



        /* This exception is used to indicate that the
         * temperature or humidity are not yet stable
         */
        public class ChamberUnstableException : Exception
        {
            /// <summary>
            /// Signals a not-yet-stable temperature or humidity state rather than a finished
            /// failure.
            /// </summary>
            public ChamberUnstableException()
                : base()
            {
            }

            public ChamberUnstableException(String message)
                : base(message)
            {
            }
        }
    }
}
