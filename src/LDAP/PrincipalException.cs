using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;



namespace ZALNERA.SSO.Utility.LDAP
{
    /// <summary>
    /// Base class for classes representing a LDAP error.
    /// </summary>
    [Serializable]
    public abstract class PrincipalException : SystemException
    {
        /// <summary>
        /// The constructors are internal, so only types inside this assembly can derive from this
        /// abstract base.
        /// </summary>
        internal PrincipalException()
        {
        }

        internal PrincipalException(string message) : base(message)
        {
        }

        /// <summary>
        /// Deserialization constructor that derived classes chain to. It restores the message and
        /// inner exception kept by the base class.
        /// </summary>
        internal PrincipalException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal PrincipalException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Class representing an invalid password.
    /// </summary>
    [Serializable]
    public class PasswordException : PrincipalException
    {
        /// <summary>
        /// Initializes a new instance of the PasswordException class.
        /// </summary>
        public PasswordException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PasswordException class with the specified message.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        public PasswordException(string message): base(message)
        {
        }

        /// <summary>
        /// Protected so that derived classes can chain to it. The runtime calls it when rebuilding
        /// a serialized instance.
        /// </summary>
        protected PasswordException(SerializationInfo info, StreamingContext context): base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PasswordException class with the specified message
        /// and inner exception.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="innerException">The inner exception."</param>
        public PasswordException(string message, Exception innerException): base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Class representing a duplicate entry exception.
    /// </summary>
    [Serializable]
    public class PrincipalExistsException : PrincipalException
    {
        /// <summary>
        /// Initializes a new instance of the PrincipalExistsException class.
        /// </summary>
        public PrincipalExistsException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PrincipalExistsException class with the specified message.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        public PrincipalExistsException(string message): base(message)
        {
        }

        protected PrincipalExistsException(SerializationInfo info, StreamingContext context): base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PrincipalExistsException class with the specified message
        /// and inner exception.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="innerException">The inner exception."</param>
        public PrincipalExistsException(string message, Exception innerException): base(message, innerException)
        {
        }
    }


    /// <summary>
    /// Carries an LDAP error code. Constructors without an errorCode argument leave it at zero, so
    /// zero also means "not supplied".
    /// </summary>
    [Serializable]
    public class PrincipalOperationException : PrincipalException
    {
        private int    errorCode; 

        // constructors
        /// <summary>
        /// Initializes a new instance of the PrincipalOperationException class.
        /// </summary>
        public PrincipalOperationException()
        {
        }
        /// <summary>
        /// Initializes a new instance of the PrincipalOperationException class with the specified message.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        public PrincipalOperationException(string message) : base(message)
        {
        }
 
 
        protected PrincipalOperationException( SerializationInfo info, StreamingContext context ) : base(info,context)
        {
            // The key "errorCode" must match the one written in GetObjectData, and GetInt32 throws
            // if it is missing from the stream.
            errorCode = info.GetInt32("errorCode");
        }


        /// <summary>
        /// Initializes a new instance of the PrincipalOperationException class with the specified message
        /// and inner exception.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="innerException">The inner exception."</param>
        public PrincipalOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }
 
        /// <summary>
        /// Initializes a new instance of the PrincipalOperationException class with the specified message
        /// and error code.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="errorCode">The LDAP error.</param>
        public PrincipalOperationException(string message, int errorCode) : base(message)
        {
            this.errorCode = errorCode; 
        }

        /// <summary>
        /// Initializes a new instance of the PrincipalOperationException class with the specified
        /// message, inner exception and error code.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="innerException">The inner exception."</param>
        /// <param name="errorCode">The LDAP error.</param>
        public PrincipalOperationException(string message, Exception innerException, int errorCode) : base(message, innerException)
        {
            this.errorCode = errorCode; 
        }

        /// <summary>
        /// The link demand requires immediate callers to hold SerializationFormatter permission
        /// before they can call this override.
        /// </summary>
        [SecurityCritical]
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context ) 
        {
            // Adds errorCode before the base data. The deserialization constructor reads it back
            // under the same key.
            info.AddValue("errorCode", errorCode);
            base.GetObjectData(info, context);
        }


        /// <summary>
        /// Gets the LDAP error code related to this error.
        /// </summary>
        public int ErrorCode
        {
            // Returns zero when the exception was created without an error code.
            get
            {
                return errorCode; 
            }
        }
    }



    /// <summary>
    /// Like PrincipalOperationException, but it also keeps a server name. Only the four-argument
    /// constructor sets that name; otherwise it stays null.
    /// </summary>
    [Serializable]
    public class PrincipalServerDownException : PrincipalException
    {
        private int    errorCode; 
        private String serverName;

        /// <summary>
        /// Initializes a new instance of the PrincipalServerDownException class.
        /// </summary>
        public PrincipalServerDownException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PrincipalServerDownException class with the specified message.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        public PrincipalServerDownException(string message) : base(message)
        {
        }


        protected PrincipalServerDownException( SerializationInfo info, StreamingContext context ) : base(info,context)
        {
            errorCode = info.GetInt32("errorCode");
            // Both fields written by GetObjectData are read back here. Renaming a key on either
            // side breaks deserialization of data written earlier.
            serverName = (String) info.GetValue("serverName", typeof(String));
        }

        /// <summary>
        /// Initializes a new instance of the PrincipalServerDownException class with the specified message
        /// and inner exception.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="innerException">The inner exception."</param>
        public PrincipalServerDownException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PrincipalServerDownException class with the specified message
        /// and error code.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="errorCode">The LDAP error.</param>
        public PrincipalServerDownException(string message, int errorCode) : base(message)
        {
            this.errorCode = errorCode; 
        }

        /// <summary>
        /// Initializes a new instance of the PrincipalServerDownException class with the specified
        /// message, inner exception and error code.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="innerException">The inner exception."</param>
        /// <param name="errorCode">The LDAP error.</param>
        public PrincipalServerDownException(string message, Exception innerException, int errorCode) : base(message, innerException)
        {
            this.errorCode = errorCode; 
        }

        /// <summary>
        /// Initializes a new instance of the PrincipalServerDownException class with the specified
        /// message, inner exception and error code.
        /// </summary>
        /// <param name="message">The message to associate with this exception.</param>
        /// <param name="innerException">The inner exception."</param>
        /// <param name="errorCode">The LDAP error.</param>
        /// <param name="serverName">The name of the server being down.</param>
        public PrincipalServerDownException(string message, Exception innerException, int errorCode, string serverName) : base(message, innerException)
        {
            this.errorCode = errorCode; 
            this.serverName = serverName;
        }

        [SecurityCritical]
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context ) 
        {
            info.AddValue("errorCode", errorCode);    
            // Passing the type lets a null serverName be stored and read back as null.
            info.AddValue("serverName", serverName, typeof(String));    
            base.GetObjectData(info, context);
        }
    }
}
