// Stand-in for the BeauData serialization library: the binary format is the values an object
// serializes, in order, in a file that reads back into the same object.
using System.Collections.Generic;
using System.IO;

namespace BeauData
{
    public interface ISerializedObject
    {
        void Serialize(Serializer ioSerializer);
    }

    public interface ISerializedVersion
    {
        ushort Version { get; }
    }

    public enum OutputOptions
    {
        None
    }

    public class Serializer
    {
        public enum Format
        {
            Binary
        }

        //exactly one of the two is set: the reader when reading a file, the writer when writing one
        private readonly BinaryReader m_Reader;
        private readonly BinaryWriter m_Writer;

        private Serializer(BinaryReader inReader, BinaryWriter inWriter)
        {
            m_Reader = inReader;
            m_Writer = inWriter;
        }

        //reads the file at inPath into ioObject
        public static void ReadFile<T>(ref T ioObject, string inPath, Format inFormat, object inContext) where T : ISerializedObject
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(inPath)))
                ioObject.Serialize(new Serializer(reader, null));
        }

        //writes inObject to the file at inPath, replacing it
        public static void WriteFile<T>(T inObject, string inPath, OutputOptions inOptions, Format inFormat, object inContext) where T : ISerializedObject
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(inPath)))
                inObject.Serialize(new Serializer(null, writer));
        }

        public void Serialize(string inKey, ref ulong ioValue)
        {
            if (m_Writer != null)
                m_Writer.Write(ioValue);
            else
                ioValue = m_Reader.ReadUInt64();
        }

        public void Serialize(string inKey, ref string ioValue)
        {
            if (m_Writer != null)
                m_Writer.Write(ioValue);
            else
                ioValue = m_Reader.ReadString();
        }

        //the count, then each object in turn
        public void ObjectArray<T>(string inKey, ref List<T> ioList) where T : ISerializedObject, new()
        {
            if (m_Writer != null)
            {
                m_Writer.Write(ioList.Count);
                foreach (T item in ioList)
                    item.Serialize(this);
                return;
            }

            int count = m_Reader.ReadInt32();
            ioList = new List<T>(count);
            for (int i = 0; i < count; i++)
            {
                T item = new T();
                item.Serialize(this);
                ioList.Add(item);
            }
        }
    }
}
