/*
 * Static helpers read and write save data through a shared BinaryWriter and BinaryReader, and load
 * objects from XML. Both streams must be assigned before any BinaryWrite or BinaryRead call. Every
 * read must mirror the order and types of the writes, because nothing in the stream marks where
 * one field ends and the next begins. Arrays and lists are stored as an Int32 count followed by
 * their items, and list items write and read themselves through IBinarySerializable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using PRIRATIX.Debug;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace PRIRATIX
{
  class Filer 
  {
    /*streams for binary writing and reading*/
    public static BinaryWriter BinaryWriter;
    public static BinaryReader BinaryReader;

    static void error(string str)
    {
    }

    public static object LoadFromXML(Type type, string filename)
    {
      // When ContentCacher already has a parse it is returned, so the title file is opened and
      // deserialized only on a cache miss.
      object retVal = ContentCacher.ParsedXML(type, filename);
      if (retVal != null) {return retVal;}

      Stream stream = null;
      stream = TitleContainer.OpenStream(filename);
      if (stream == null || !stream.CanRead)
      {
        error("Error creating input stream");
      }

      XmlSerializer serializer = new XmlSerializer(type);
      object obj = serializer.Deserialize(stream);
      stream.Close();

      return obj;
    }

    public static void BinaryWrite(Color clr)
    {
      // A colour is stored as a length-prefixed byte array: an Int32 count of 4 followed by the R,
      // G, B and A bytes.
      byte[] bytes = new byte[4] { clr.R, clr.G, clr.B, clr.A };
      BinaryWrite(bytes);
    }


    public static void BinaryWrite<T>(IList<T> list)
    {
      BinaryWrite(list.Count);
      IBinarySerializable t;
      foreach (T obj in list)
      {
        // Each element must implement IBinarySerializable, otherwise this cast throws
        // InvalidCastException.
        t = (IBinarySerializable)obj;
        t.BinaryWrite();
      }
    }

    public static void BinaryWrite(bool value)
    {
      BinaryWriter.Write(value);
    }

    public static void BinaryWrite(int integer)
    {
      BinaryWriter.Write(integer);
    }

    public static void BinaryWrite(float number)
    {
      BinaryWriter.Write(number);
    }

    public static void BinaryWrite(byte[] bytes)
    {
      BinaryWrite(bytes.Length);
      BinaryWriter.Write(bytes);
    }

    public static void BinaryWrite(float[] floats)
    {
      BinaryWrite(floats.Length);
      for (int i = 0; i < floats.Length; i++)
      {
        BinaryWrite(floats[i]);
      }
    }

    public static void BinaryWrite(int[] numbers)
    {
      BinaryWrite(numbers.Length);
      for (int i = 0; i < numbers.Length; i++)
      {
        BinaryWrite(numbers[i]);
      }
    }

    public static void BinaryWrite(String str)
    {
      // Uses BinaryWriter's own length-prefixed string encoding, which BinaryReadString reads
      // back.
      BinaryWriter.Write(str);
    }

    public static bool BinaryReadBool()
    {
      return BinaryReader.ReadBoolean();
    }

    public static float[] BinaryReadFloatArray()
    {
      int count = BinaryReadInt();
      var floats = new float[count];
      for (int i = 0; i < count; i++)
      {
        floats[i] = BinaryReadFloat();
      }

      return floats;
    }

    public static Color BinaryReadColor()
    {
      // Reads the count written by BinaryWrite(Color) and expects at least four bytes after it, in
      // R, G, B, A order.
      byte[] bytes = BinaryReadByteArray();
      return new Color(bytes[0], bytes[1], bytes[2], bytes[3]);
    }

    public static int[] BinaryReadIntArray()
    {
      int count = BinaryReadInt();
      var numbers = new int[count];
      for (int i = 0; i < count; i++)
      {
        numbers[i] = BinaryReadInt();
      }

      return numbers;
    }

    public static byte[] BinaryReadByteArray()
    {
      int len = BinaryReadInt();
      return BinaryReader.ReadBytes(len);
    }

    public static String BinaryReadString()
    {
      return BinaryReader.ReadString();
    }

    public static int BinaryReadInt()
    {
      return BinaryReader.ReadInt32();
    }

    static float BinaryReadFloat()
    {
      return BinaryReader.ReadSingle();
    }

    public static List<T> BinaryReadList<T>() where T : new()
    {
      List<T> retVal = new List<T>();
      int num = BinaryReadInt();
      for (int i = 0; i < num; i++)
      {
        // T needs a parameterless constructor so an empty item can be created and then filled by
        // its own BinaryRead.
        T item = new T();
        ((IBinarySerializable)item).BinaryRead();
        retVal.Add(item);
      }

      return retVal;
    }

    public static Byte[] HexToByteArray(String HexString)
    {
      // Two hex digits make one byte, so "0AFF" gives {10, 255}.
      int NumberChars = HexString.Length;
      byte[] bytes = new byte[NumberChars / 2];
      for (int i = 0; i < NumberChars; i += 2)
      {
        bytes[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16);
      }

      return bytes;
    }
  }
}
