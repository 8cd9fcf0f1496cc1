/*
 * Reads little-endian primitive values and byte runs from a readable stream through a fixed-size
 * internal buffer, refilling it synchronously from asynchronous stream reads. Every typed reader
 * funnels through consumeBytes, which copies from the buffer, calls fillBuffer when the buffer
 * runs dry and updates position and eof. fillBuffer counts the bytes the stream has delivered and
 * sets endOfStream once a read returns zero or maxStreamSize is reached. eof turns true only when
 * the stream is exhausted and the buffer is empty, after which reads throw EndOfStreamException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using static System.BitConverter;

namespace PelneRix.Utils
{
    public class BufferedBinaryReader : IDisposable
    {
        private const int DEFAULT_BUFFER_SIZE = 4096; //4 Kb

        /// <summary>
        /// Scratch space for the fixed-width readers; eight bytes fits the widest value, a 64-bit
        /// integer or double.
        /// </summary>
        private byte[] _smallBuffer = new byte[8];
        private byte[] _buffer;
        private int _buffPosition;
        private int _currentBufferSize;
        /// <summary>
        /// Running total of bytes pulled from baseStream, compared against maxStreamSize; position
        /// instead counts bytes handed to callers.
        /// </summary>
        private long _streamReadBytes;
        private bool _disposed;

        public Stream baseStream { get; private set; }
        public Boolean leaveBaseStreamOpen { get; }
        public Int32 bufferSize { get; }
        public Boolean endOfStream { get; private set; }
        public Boolean eof { get; private set; }
        public Int64 position { get; private set; }
        public Int64 maxStreamSize { get; }
        public Int32 bytesLeftOnBuffer
        {
            get
            {
                return _currentBufferSize - _buffPosition;
            }
        }

        public BufferedBinaryReader(Stream pInput, bool pLeaveOpen, Int64 pMaxStreamSize = -1, Int32 pBufferSize = DEFAULT_BUFFER_SIZE)
        {
            //one for extra +7 or +15 bytes to avoid reading more on stream after CryptoStreamMode.FlushFinalBlock
            if ((pBufferSize < 16) || (pBufferSize % 16) != 0)
                throw new ArgumentOutOfRangeException(nameof(pBufferSize), pBufferSize, "pBufferSize must be a multiple of 16.");
            baseStream = pInput ?? throw new ArgumentNullException(nameof(pInput));
            if (!baseStream.CanRead) throw new ArgumentException("Stream must be readable.");
            leaveBaseStreamOpen = pLeaveOpen;
            // A negative limit falls back to pInput.Length, so the default needs a stream that
            // reports its length; fillBuffer sets endOfStream as soon as the running total reaches
            // this limit.
            maxStreamSize = pMaxStreamSize < 0 ? pInput.Length : pMaxStreamSize;
            bufferSize = pBufferSize;
            _buffer = new byte[pBufferSize];
            position = 0;
            _buffPosition = 0;
            _currentBufferSize = 0;
            _streamReadBytes = 0;
            endOfStream = false;              //is end of stream?
            eof = false;                      //is end of stream and reached end of buffer?
        }

        /// <summary>
        /// Keeps any unread tail by moving it to the front, then reads into the remaining free
        /// space and resets _buffPosition to zero. With a 4096-byte buffer, _buffPosition 4090 and
        /// _currentBufferSize 4096, six bytes move to 0..5 and the read asks for 4090 more at
        /// offset 6. It returns the count the stream delivered, zero at its end.
        /// </summary>
        private async Task<Int32> fillBuffer()
        {
            Int32 bytesLeft = bytesLeftOnBuffer;
            Int32 buffOffset = 0;
            //_buffer is filled by buffSize leaving no empty bytes
            if (bytesLeft > 0)
            {
                // A buffer that is full and unread after the stream has ended has no room to make,
                // so no read is attempted.
                if ((bytesLeft == _currentBufferSize) && endOfStream)
                    return 0;
                buffOffset = bytesLeft;
                //move pos..pos+bytesleft to 0..bytesLeft
                System.Buffer.BlockCopy(_buffer, _buffPosition, _buffer, 0, bytesLeft);
            }
            var bytesToRead = bufferSize - buffOffset;
            var rb = await baseStream.ReadAsync(_buffer, buffOffset, bytesToRead).ConfigureAwait(false);
            _streamReadBytes += rb;
            // A read of zero bytes is the real end of the stream, even when maxStreamSize has not
            // been reached.
            endOfStream = (rb == 0) || (_streamReadBytes >= maxStreamSize);
            _currentBufferSize = buffOffset + rb;
            _buffPosition = 0;
            return rb;
        }

        /// <summary>
        /// Copies pSize bytes into pBuffer from pOffset, possibly across several refills; each pass
        /// takes the smaller of what is still wanted and what is buffered. It blocks on fillBuffer
        /// through Wait and Result, so every public reader stays synchronous.
        /// </summary>
        private void consumeBytes(Int32 pSize, Byte[] pBuffer, Int32 pOffset = 0)
        {
            while (pSize > 0)
            {
                if (eof) throw new EndOfStreamException("End of Stream.");
                var bytesLeft = bytesLeftOnBuffer;   //get current left bytes on buffer
                if (bytesLeft == 0)
                {
                    // If this refill yields nothing, bytesLeft stays zero, nothing is copied and
                    // the loop falls through to the eof check.
                    fillBuffer().Wait();
                    bytesLeft = bytesLeftOnBuffer;
                }
                if (bytesLeft > 0)
                {
                    Int32 cBytes = pSize > bytesLeft ? bytesLeft : pSize;
                    System.Buffer.BlockCopy(_buffer, _buffPosition, pBuffer, pOffset, cBytes);
                    position += cBytes;
                    pOffset += cBytes;
                    _buffPosition += cBytes;
                    pSize -= cBytes;
                }
                //is end of stream and reached end of buffer?
                if (bytesLeftOnBuffer == 0)
                    eof = endOfStream && fillBuffer().Result == 0;
            }
        }
        public SByte readSByte()
        {
            consumeBytes(1, _smallBuffer);
            return ((SByte)_smallBuffer[0]);
        }
        public Byte readByte()
        {
            consumeBytes(1, _smallBuffer);
            return _smallBuffer[0];
        }
        public Boolean readBool()
        {
            consumeBytes(1, _smallBuffer);
            return (_smallBuffer[0] != 0 ? true : false);
        }
        public Int16 readInt16()
        {
            consumeBytes(2, _smallBuffer);
            // Bytes are little-endian: 0x34 followed by 0x12 gives 0x1234.
            return (Int16)((_smallBuffer[0]) | (_smallBuffer[1] << 8));
        }
        public UInt16 readUInt16()
        {
            consumeBytes(2, _smallBuffer);
            return (UInt16)((_smallBuffer[0]) | (_smallBuffer[1] << 8));
        }
        public Int32 readInt32()
        {
            consumeBytes(4, _smallBuffer);
            return (Int32)((_smallBuffer[0]) | (_smallBuffer[1] << 8) | (_smallBuffer[2] << 16) | (_smallBuffer[3] << 24));
        }
        public UInt32 readUInt32()
        {
            consumeBytes(4, _smallBuffer);
            return (UInt32)((_smallBuffer[0]) | (_smallBuffer[1] << 8) | (_smallBuffer[2] << 16) | (_smallBuffer[3] << 24));
        }
        public Int64 readInt64()
        {
            consumeBytes(8, _smallBuffer);		//8 bytes
            UInt32 lo = (UInt32)((_smallBuffer[0]) | (_smallBuffer[1] << 8) | (_smallBuffer[2] << 16) | (_smallBuffer[3] << 24));
            // The high four bytes are shifted into the upper 32 bits; lo is unsigned, so it widens
            // with zeros and leaves the high half untouched.
            return (((Int64)(UInt32)((_smallBuffer[4]) | (_smallBuffer[5] << 8) | (_smallBuffer[6] << 16) | (_smallBuffer[7] << 24))) << 32) | lo;
        }
        public UInt64 readUInt64()
        {
            consumeBytes(8, _smallBuffer);		//8 bytes
            UInt32 lo = (UInt32)((_smallBuffer[0]) | (_smallBuffer[1] << 8) | (_smallBuffer[2] << 16) | (_smallBuffer[3] << 24));
            return (((UInt64)(UInt32)((_smallBuffer[4]) | (_smallBuffer[5] << 8) | (_smallBuffer[6] << 16) | (_smallBuffer[7] << 24))) << 32) | lo;
        }
        public unsafe Single readSingle()
        {
            consumeBytes(4, _smallBuffer);
            UInt32 temp = (UInt32)((_smallBuffer[0]) | (_smallBuffer[1] << 8) | (_smallBuffer[2] << 16) | (_smallBuffer[3] << 24));
            // Reinterprets the assembled bit pattern as an IEEE single without numeric conversion,
            // which is why the method is marked unsafe.
            return *(Single*)&temp;
        }
        public Double readDouble()
        {
            consumeBytes(8, _smallBuffer);		//8 bytes
            UInt32 lo = (UInt32)((_smallBuffer[0]) | (_smallBuffer[1] << 8) | (_smallBuffer[2] << 16) | (_smallBuffer[3] << 24));
            UInt64 temp = ((((UInt64)(UInt32)((_smallBuffer[4]) | (_smallBuffer[5] << 8) | (_smallBuffer[6] << 16) | (_smallBuffer[7] << 24))) << 32) | lo);
            return Int64BitsToDouble((Int64)temp);
        }
        /// <summary>
        /// Fills pBuffer from pOffset for pCount bytes in chunks of at most bufferSize; a zero or
        /// negative count, or a range past the array end, throws before anything is consumed.
        /// </summary>
        public void readBytes(Int32 pCount, Byte[] pBuffer, Int32 pOffset)
        {
            if (pBuffer == null) throw new ArgumentNullException(nameof(pBuffer));
            if ((pCount <= 0) || ((pCount + pOffset) > pBuffer.Length)) throw new ArgumentOutOfRangeException(nameof(pCount));
            var buffOffset = pOffset;
            var remainingBytes = pCount;
            while (remainingBytes > 0)
            {
                var cBytes = remainingBytes > bufferSize ? bufferSize : remainingBytes;
                    consumeBytes(cBytes, pBuffer, buffOffset);

                remainingBytes -= cBytes;
                buffOffset += cBytes;
            }
        }
        public void readBytes(Int64 pCount, Stream pOutput)
        {
            if (pOutput == null) throw new ArgumentNullException(nameof(pOutput));
            if (pCount < 0) throw new ArgumentOutOfRangeException(nameof(pCount));
            var remainingBytes = pCount;
            // The scratch array is the smaller of pCount and bufferSize; pCount 10000 with the
            // default 4096 copies and writes chunks of 4096, 4096 and 1808, and pCount 0 writes
            // nothing.
            var readBuffer = new Byte[remainingBytes > bufferSize ? bufferSize : remainingBytes];
            while (remainingBytes > 0)
            {
                var cBytes = remainingBytes > bufferSize ? bufferSize : (Int32)remainingBytes;
                consumeBytes(cBytes, readBuffer);
                remainingBytes -= cBytes;
                pOutput.Write(readBuffer, 0, cBytes);
            }
        }
        /// <summary>
        /// The body runs once, guarded by _disposed; the stream reference is cleared before Close
        /// so the property no longer exposes it, and the stream is closed only when
        /// leaveBaseStreamOpen is false.
        /// </summary>
        protected virtual void internalDispose(bool pDisposing)
        {
            if (!_disposed)
            {
                if (pDisposing)
                {
                    var baseStream = this.baseStream;
                    this.baseStream = null;
                    if ((baseStream != null) && (!this.leaveBaseStreamOpen))
                        baseStream.Close();
                }
                this.baseStream = null;
                _buffer = null;
                _smallBuffer = null;
                _disposed = true;
            }
        }
        //IDisposable
        public void close()
        {
            this.internalDispose(true);
        }
        public void Dispose()
        {
            this.internalDispose(true);
        }
    }
}
