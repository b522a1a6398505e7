/*
 * Carries one or more title-and-message errors in a single exception, so the helpers can gather
 * failures from several steps and throw them together.
 */
using System;
using System.Collections.Generic;

namespace CyroNor.Ellarix.Requests
{
    public class EllarixExceptions : Exception
    {
        private List<EllarixException> _exceptions;
        /// <summary>
        /// Created on first read, so it is never null, even after the parameterless constructor.
        /// </summary>
        public List<EllarixException> Exceptions
        {
            get
            {
                if (_exceptions == null)
                {
                    _exceptions = new List<EllarixException>();
                }
                return _exceptions;
            }
        }

        public EllarixExceptions(){}
        public EllarixExceptions(List<EllarixException> EllarixExceptions)
        {
            Exceptions.AddRange(EllarixExceptions);
        }

        public EllarixExceptions(string title, string message)
        {
            Exceptions.Add(new EllarixException(title, message));
        }
    }

    public class EllarixException : Exception
    {
        public string Title { get; set; }

        public string DynaMessage {get; set;}

        /// <summary>
        /// The message is stored in DynaMessage. The base constructor is not given it, so
        /// Exception.Message does not hold it.
        /// </summary>
        public EllarixException(string title, string message)
        {
            Title = title;
            DynaMessage = message;
        }
    }
}
