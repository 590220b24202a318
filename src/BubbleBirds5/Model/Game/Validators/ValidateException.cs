/*
 * Exception whose Message property returns the text passed to its constructor; the board
 * validators throw it to report a broken placement rule.
 */
using System;

namespace BubbleBirds5.Model.Game.Validators
{
    public class ValidateException : Exception
    {
        private string _message;

        public ValidateException(string message)
        {
            _message = message;
        }

        public override string Message
        {
            get
            {
                return _message;
            }
        }
    }
}
