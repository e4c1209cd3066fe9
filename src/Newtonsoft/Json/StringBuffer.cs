/*
 * Collects characters in a growable array and turns them into a string. Append grows the array
 * through EnsureSize when it is full, ToString reads the characters up to Position, and Clear goes
 * back to a shared empty array.
 */
using System;
namespace Newtonsoft.Json
{
    internal class StringBuffer
    {
        /// <summary>
        /// A new or cleared buffer shares this zero-length array, so nothing is allocated until the
        /// first Append.
        /// </summary>
        private static char[] _emptyBuffer = new char[0]; 
        private char[] _buffer;
        private int _position;

        public int Position
        {
            get { return _position; }
            // ToString reads exactly this many characters from the array.
            set { _position = value; }
        }

        public StringBuffer()
        {
            _buffer = _emptyBuffer;
        }

        public StringBuffer(int initialSize)
        {
            _buffer = new char[initialSize];
        } 

        public void Append(char value)
        {             
            if (_position + 1 > _buffer.Length)
                EnsureSize(1);

            _buffer[_position++] = value; 
        }
         
        public void Clear()
        {     
            _buffer = _emptyBuffer;
            _position = 0;
        }

        private void EnsureSize(int appendLength)
        {                 
            // The new length is the position plus twice the append length. For example, a full
            // array of 4 grows to 6 when one character is appended.
            char[] newBuffer = new char[_position + appendLength * 2];
             
            // Only the used part is copied.
            Array.Copy(_buffer, newBuffer, _position);

            _buffer = newBuffer;
        } 

        public override string ToString()
        {   
            return new string(_buffer, 0, _position); 
        }
    }
}
