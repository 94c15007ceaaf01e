/*
 * Declares a callback type that takes a string and returns a bool.
 */
using System;

namespace Parser
{
    public delegate bool IsValidIdentifierDelegate(String id);
}
