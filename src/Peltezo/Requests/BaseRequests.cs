/*
 * Defines the error types the helpers throw. PeltezoExceptions gathers a list of PeltezoException
 * entries, each pairing a title with a message, so several failures can travel in one throw.
 */
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace CyroNor.Peltezo.Requests
{
    public class PeltezoExceptions : Exception
    {
        private List<PeltezoException> _exceptions;
        /// <summary>
        /// The list is created on first access, so it is never null, even after the parameterless
        /// constructor.
        /// </summary>
        public List<PeltezoException> Exceptions
        {
            get
            {
                if (_exceptions == null)
                {
                    _exceptions = new List<PeltezoException>();
                }             
                return _exceptions;
            }
        }
        public PeltezoExceptions()
        {
        }

        public PeltezoExceptions(List<PeltezoException> peltezoExceptions)
        {
            this.Exceptions.AddRange(peltezoExceptions);
        }

        public PeltezoExceptions(string title, string message)
        {
            this.Exceptions.Add(new PeltezoException(title, message));
        }
    }

    public class PeltezoException : Exception
    {
        public string Title { get; set; }
        public string DynaMessage { get; set; }

        /// <summary>
        /// The text goes only into DynaMessage, because the base constructor gets no message and
        /// Exception.Message keeps its default text.
        /// </summary>
        public PeltezoException(string title, string message)
        {
            Title = title;
            DynaMessage = message;
        }
    }
}
