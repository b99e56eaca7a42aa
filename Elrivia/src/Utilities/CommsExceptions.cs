using System;

namespace Elrivia.Utilities
{
    #region Exception Types

    /// <summary>
    /// Exception thrown if a parameter file fails to load/save
    /// </summary>
    public class ParameterFileAccessException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public ParameterFileAccessException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception thrown if a scope file fails to load/save
    /// </summary>
    public class ScopeFileAccessException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public ScopeFileAccessException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception thrown if a drive fails to accept a firmware update
    /// </summary>
    public class UpdateException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public UpdateException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception thrown if a plc file fails to save/load/send
    /// </summary>
    public class PlcFileSaveException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public PlcFileSaveException(string message)
            : base(message)
        {
        }
    }
    /// <summary>
    /// Exception thrown if a plc file fails to save/load/send
    /// </summary>
    public class PlcFileLoadException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public PlcFileLoadException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception thrown if a ddf file is not available
    /// </summary>
    public class DdfNotAvailableException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public DdfNotAvailableException(string message)
            : base(message)
        {
        }
    }
    #endregion
}
