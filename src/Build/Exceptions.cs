using System;

namespace IBuilder
{
    /// <summary>The package cannot be built as it stands; the message says why.</summary>
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }
    }

    /// <summary>The compiler failed; its output is in the build log.</summary>
    public class BuildException : Exception
    {
        public BuildException(string message) : base(message) { }
    }

    /// <summary>An internal failure, such as a tool that could not be started.</summary>
    public class IntException : Exception
    {
        public IntException(string message, Exception inner) : base(message, inner) { }
    }
}
