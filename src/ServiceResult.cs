/*
 * Builds a result as a string-keyed dictionary, so Success, Message and an optional Data entry sit
 * alongside any extra keys. The typed properties read and write fixed keys. The hiding Add
 * overwrites existing keys and returns the object for chaining.
 */
using System.Collections.Generic;

namespace ZALNERA.SSO.Utility
{ 
    
    public class ServiceResult : Dictionary<string, object>
    {
        public bool Success
        {
            // The stored value is cast here, so storing a non-bool under "Success" through the
            // indexer makes this getter throw.
            get { return (bool)this["Success"]; }
            set { this["Success"] = value; }
        }

        public string Message
        {
            get { return (string)this["Message"]; }
            set { this["Message"] = value; }
        }

        public ServiceResult()
        {
            Add("Success", true);
            Add("Message", string.Empty);
        }

        public ServiceResult(bool success,string message)
        {
            Add("Success", success);
            Add("Message", message);
        }  

        /// <summary>
        /// This hides the base Add, so a duplicate key replaces the value instead of throwing.
        /// Calls made through a Dictionary-typed reference still reach the base method.
        /// </summary>
        public new ServiceResult Add(string key, object value)
        {
            if (ContainsKey(key))
            { 
                this[key] = value;    
            }
            else
            {
                base.Add(key, value);
            }

            return this;
        }
    }

    public class ServiceResult<T> : ServiceResult
    {
        public T Data
        {
            // For a value-type T, a null stored under "Data" makes this cast throw.
            get { return (T)this["Data"]; }
            set { this["Data"] = value; }
        }

        public ServiceResult()
        {
            // This runs after the base constructor, so Success is already true and Message empty.
            this["Data"] = default(T);
        }

        public ServiceResult(T data)
        {
            this["Data"] = data;
        }

        public ServiceResult(bool success,string message,T data):base(success,message)
        {
            this["Data"] = data;
        } 
    }
}
