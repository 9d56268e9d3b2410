/*
 * Exception type that lets callers tell password failures apart from other invalid operations; the
 * parameterless form carries an empty message.
 */
using System;

namespace PelroLia
{
    public class PasswordException : InvalidOperationException
    {
        public PasswordException()
            : base(String.Empty)
        {
        }

        public PasswordException(String message)
            : base(message)
        {
        }
    }
}
