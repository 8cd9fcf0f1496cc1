/*
 * Checks the shared wire format by writing one record with a field from every writer, plus a
 * second record. It saves the buffer, checks the first bytes by hand, and loads it back through
 * the typed readers and the field-type table. A second test checks that texts come from the
 * resource with their arguments filled in, and that an unknown key comes back marked instead of
 * failing.
 */
using System;
using System.IO;
using System.Linq;
using PelneRix.Buffer;
using PelneRix.Utils;
using Xunit;

namespace BeldaLor.Tests
{
    // The wire format the client and the server share (PelneRix/Buffer), and the texts it shows.
    public class BufferTests
    {
        [Fact]
        public void ARecordOfEachFieldTypeReadsBackTheSame()
        {
            // The seconds are non-zero so that the time and date-time reads below show the time
            // part survives.
            var when = new DateTime(2026, 3, 14, 15, 9, 26);
            var inner = new RPCBuffer();
            inner.writeStringField(true, "inner");
            var buffer = new RPCBuffer();
            buffer.writeStringField(true, "Olá, ñ");
            buffer.writeIntField(false, -123456);
            buffer.writeInt64Field(false, 1L << 40);
            buffer.writeWordField(false, 65000);
            buffer.writeByteField(false, 200);
            buffer.writeFloatField(false, 1234.5);
            buffer.writeDateField(false, when);
            buffer.writeTimeField(false, when);
            buffer.writeDateTimeField(false, when);
            buffer.writeBoolField(false, true);
            buffer.writeByteArrayField(false, new byte[] { 1, 2, 3 });
            // The nested buffer is written into the blob stream that appendBlobField opens on the
            // outer buffer. This makes field 11, the twelfth field of the first record.
            inner.saveToStream(buffer.appendBlobField(false));
            // Passing true here starts a second record, so recordCount reads 2 and next() reaches
            // the 7.
            buffer.writeIntField(true, 7);

            var stream = new MemoryStream();
            buffer.saveToStream(stream);
            var bytes = stream.ToArray();
            Assert.Equal(new byte[] { 0, 0x42, 0x55, 0x36, 0x34, 1 }, bytes[..6]);
            // The first field: its count of fields, then type 1 (string), UTF-16 length and text.
            Assert.Equal(12, BitConverter.ToInt32(bytes, 6));
            Assert.Equal(1, bytes[10]);
            // The length counts UTF-16 units: "Olá, ñ" has 6 characters, while its UTF-8 bytes
            // would number 8.
            Assert.Equal(6, BitConverter.ToInt32(bytes, 11));

            var read = new RPCBuffer();
            read.loadFromStream(new MemoryStream(bytes), bytes.Length);
            Assert.Equal(2, read.recordCount);
            read.first();
            Assert.Equal("Olá, ñ", read.fieldAsString[0]);
            Assert.Equal(-123456, read.fieldAsInt[1]);
            Assert.Equal(1L << 40, read.fieldAsInt64[2]);
            Assert.Equal(65000, read.fieldAsWord[3]);
            Assert.Equal(200, read.fieldAsByte[4]);
            Assert.Equal(1234.5, read.fieldAsFloat[5]);
            Assert.Equal(when.Date, read.fieldAsDate[6]);
            Assert.Equal(when.TimeOfDay, read.fieldAsTime[7].TimeOfDay);
            Assert.Equal(when, read.fieldAsDateTime[8]);
            Assert.True(read.fieldAsBool[9]);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.fieldAsByteArray[10]);
            var nested = new RPCBuffer();
            // The blob comes back as a stream and is loaded with -1 as its length rather than a
            // byte count.
            nested.loadFromStream(read.getStreamField(11), -1);
            nested.first();
            Assert.Equal("inner", nested.fieldAsString[0]);
            // The byte array from writeByteArrayField reads back typed as dtBlob, and the double
            // reads back as dtExtended.
            Assert.Equal(new[] { RPCFieldType.dtString, RPCFieldType.dtInteger, RPCFieldType.dtLargeint, RPCFieldType.dtWord, RPCFieldType.dtByte,
                RPCFieldType.dtExtended, RPCFieldType.dtDate, RPCFieldType.dtTime, RPCFieldType.dtDateTime, RPCFieldType.dtBoolean, RPCFieldType.dtBlob },
                new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }.Select(i => read.fieldType[i]));
            read.next();
            Assert.Equal(7, read.fieldAsInt[0]);
        }

        [Fact]
        public void TextsComeFromTheResourceAndAMissingKeyIsMarked()
        {
            Assert.Equal("The remote object Grid is not initialized.", Translation.getValueFromResource("RemoteObjectNotInitialized", "Grid"));
            Assert.Equal("****NoSuchText****", Translation.getValueFromResource("NoSuchText"));
        }
    }
}
