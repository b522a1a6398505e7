/*
 * Packs a list of titled error entries into one throwable, so the helpers can report several
 * failures in a single throw. Exceptions is created on first access and is never null. Each
 * constructor appends to it, and each entry keeps its text in Title and DynaMessage rather than in
 * Message.
 */
using System;
using System.Collections.Generic;

namespace CyroNor.ApiSAP.Requests;

public class SapExceptions : Exception
{
    private List<SapException> _exceptions;
    public List<SapException> Exceptions
    {
        get
        {
            if (_exceptions == null)
            {
                _exceptions = new List<SapException>();
            }
            return _exceptions;
        }
    }
    public SapExceptions() : base() { }
    public SapExceptions(List<SapException> SapExceptions)
    {
        // A null list passed here makes AddRange throw.
        Exceptions.AddRange(SapExceptions);
    }
    public SapExceptions(string title, string message)
    {
        Exceptions.Add(new SapException(title, message));
    }
}

public class SapException : Exception
{
    public string Title { get; set; }
    public string DynaMessage { get; set; }
    public SapException(string title, string message) : base()
    {
        Title = title;
        DynaMessage = message;
    }
}
