/*
 * Error types for the Esolver requests: EsolverExceptions gathers a list of EsolverException
 * entries, each a title and message pair, so one throw can report several problems at once.
 */
using System;
using System.Collections.Generic;

namespace CyroNor.Esolver.Requests
{
    public class EsolverExceptions : Exception
    {
        private List<EsolverException> _exceptions;

        public List<EsolverException> Exceptions
        {
            get
            {
                // Created on first read, so Exceptions is never null, even after the parameterless
                // constructor.
                if (_exceptions == null)
                {
                    _exceptions = new List<EsolverException>();
                }
                return _exceptions;
            }
        }

        public EsolverExceptions() { }
        public EsolverExceptions(List<EsolverException> peltezoExceptions)
        {
            Exceptions.AddRange(peltezoExceptions);
        }
        public EsolverExceptions(string title, string message)
        {
            Exceptions.Add(new EsolverException(title, message));
        }
    }

    public class EsolverException : Exception
    {
        public string Title { get; set; }
        public string DynaMessage { get; set; }

        /// <summary>
        /// The message goes only to DynaMessage; the base Exception.Message keeps its default text
        /// because no base constructor receives it.
        /// </summary>
        public EsolverException(string title, string message)
        {
            Title = title;
            DynaMessage = message;
        }
    }
}
