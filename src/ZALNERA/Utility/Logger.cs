/*
 * Writes timestamped lines to the console and buffers them for a file named by the LogPath app
 * setting. Get lazily creates one shared instance under a static lock. WriteLine appends under the
 * same lock and flushes to the file once the buffer passes its threshold. The finalizer writes
 * whatever text remains.
 */
using System;
using System.IO;
using System.Text;
using System.Configuration;

namespace ZALNERA.Utility
{
    public class Logger
    {
        #region class members
        /// <summary>
        /// This is the flush threshold in characters and also the buffer's initial capacity.
        /// </summary>
        const int _cache_size = 1024;
        private string _path = string.Empty;

        private StringBuilder _cache = new StringBuilder(_cache_size);
        #endregion

        #region Singleton
        public static Logger Get()
        {
            lock (_syncObject)
            {
                if (_logger == null)
                {
                    _logger = new Logger();
                    // The path is read once, when the shared instance is created.
                    _logger.Path = ConfigurationManager.AppSettings["LogPath"];
                }

                return _logger;
            }
        }
        #endregion
         
        #region constructors and destructor 
        ~Logger()
        {
            // Buffered lines below the threshold reach the file only here, when the instance is
            // finalized.
            if (_cache.Length > 0)
            {
                File.AppendAllText(Path, _cache.ToString());
                _cache.Remove(0, _cache.Length);
            }
        }
        #endregion 

        #region Properties
        internal string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }
        #endregion

        #region public methods

        public void WriteLine(string message)
        {
            // Each line is the local time to the second, a tab, then the message.
            string outputString = string.Format("{0}\t{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message);

            Console.WriteLine(outputString);
            lock (_syncObject)
            {
                _cache.AppendLine(outputString); 
                // The flush happens after the line that crosses 1024 characters has been added, so
                // the file receives whole lines and the buffer is then emptied.
                if (_cache.Length > _cache_size)
                {
                    File.AppendAllText(Path, _cache.ToString());
                    _cache.Remove(0, _cache.Length);
                }
            }
        } 
        #endregion 

        #region class member

        private static object _syncObject = new object();
        private static Logger _logger; 

        #endregion    
}
}
