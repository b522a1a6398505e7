/*
 * Defines two exception types: a single error that carries a title and whose text is also its
 * Message, and a container that collects several of them in a list.
 */
using System;
using System.Collections.Generic;

namespace CyroNor.TALLARIA.Requests
{
    public class TALLARIAExceptions : Exception
    {
        private List<TALLARIAException> _exceptions;

        /// <summary>
        /// The list is created on first read, so it is never null, even after the parameterless
        /// constructor.
        /// </summary>
        public List<TALLARIAException> Exceptions
        {
            get
            {
                if (_exceptions == null)
                {
                    _exceptions = new List<TALLARIAException>();
                }

                return _exceptions;
            }
        }

        public TALLARIAExceptions()
        {
        }

        /// <summary>
        /// Copies the given items into the lazily created list; a null argument makes AddRange
        /// throw.
        /// </summary>
        public TALLARIAExceptions(List<TALLARIAException> exceptions)
        {
            Exceptions.AddRange(exceptions);
        }

        public TALLARIAExceptions(string title, string message)
        {
            Exceptions.Add(new TALLARIAException(title, message));
        }
    }

    /// <summary>
    /// The text is kept in DynaMessage and is also the exception's Message.
    /// </summary>
    public class TALLARIAException : Exception
    {
        public string Title { get; set; }
        public string DynaMessage { get; set; }

        public TALLARIAException(string title, string message) : base(message)
        {
            Title = title;
            DynaMessage = message;
        }
    }
}
