using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SkinnedModel;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using PRIRATIX.Debug;

namespace PRIRATIX
{
    /// <summary>
    /// MANAGES CACHING ALL OUR CONTENT.
    /// USE THIS INSTEAD OF CONTENTMANAGER TO LOAD THINGS INTO MEMORY.
    /// </summary>
    class ContentCacher
    {
        public static ContentManager ContentManager;
        //MAPS FILENAMES TO CACHE ITEMS
        private static Dictionary<string, object> m_Map = new Dictionary<string, object>();
        //MAPS TYPES TO XML SERIALIZERS
        private static Dictionary<Type, XmlSerializer> m_XMLTypeMap = new Dictionary<Type, XmlSerializer>();

        //Windows 8 uses readall bytes, Xbox and Win7 still use .net 4.0 so we roll our own
        public static byte[] ReadAllBytes(string path)
        {
           
            byte[] data;
            using(var fs=new FileStream(path,FileMode.Open,FileAccess.Read,FileShare.Read))
            {
                int offset = 0;
                int count = (int)fs.Length;
                data = new byte[count];
                   while (count > 0)
                   {
                     int n = fs.Read(data,offset,count);
                     offset += n;
                     count -= n;
                   }
            }
                return data;
        }

        //NOT AVALIABLE ON XBOX
        private static string[] CacheFilesInFolder(string folder)
        {
            ErrorHandler.Error("NOT IMPLEMENTED");
            return null;
        }
        //GETS A FILE LIKE XML SERIALIZER WOULD, DOES NOT REQUIRE READING FROM DISK
        //USEFUL FOR DATASETS THAT HAVE A LOT OF READS/WRITES
        //Ex:Tuned camera settings only need to be written on exit, but can be read whenever
        public static object ParsedXML(Type type,string filename)
        {
            if (!m_Map.ContainsKey(filename) || !(m_Map[filename] is byte[]))
                return null;

            if (!m_XMLTypeMap.ContainsKey(type))
                m_XMLTypeMap.Add(type, new XmlSerializer(type));
            XmlSerializer xSerializer = m_XMLTypeMap[type];
            MemoryStream reader = new MemoryStream((byte[])m_Map[filename]);
            return xSerializer.Deserialize(reader);
        }
        public static void LoadFiles()
        {
            string folderName="GUI";

            string[] paths = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content", folderName));

            for(int i=0;i<paths.Length;++i)
            {
                paths[i]=folderName+"/"+ Path.GetFileNameWithoutExtension(paths[i]);
            }

            foreach (string s in paths)
            {
                m_Map.Add(s, ContentManager.Load<Texture2D>(s));
            }
            
            string[] fontFiles = new string[]{};

            foreach (string s in fontFiles)
            {
                m_Map.Add(s, ContentManager.Load<SpriteFont>(s));
            }
   
        }
        //Checks if an item is in the cache
        public static bool Exists(string key)
        {
            return m_Map.ContainsKey(key);
        }
        //Workaround for android copy on save issue - can specify seperate name to load
        public static SpriteFont GetFont(string filename)
        {
            return ContentManager.Load<SpriteFont>(filename);
        }
        public static Effect GetEffect(string filename)
        {
            return ContentManager.Load<Effect>(filename);
        }
        public static AnimationClip GetAnimation(string filePath)
        {
            return ContentManager.Load<AnimationClip>(filePath);
        }
        public static Model GetModel(string filename)
        {
            
            string s = filename;
            if(m_Map.ContainsKey(s))
                return (Model)m_Map[s];

            return ContentManager.Load<Model>(s);
        }
        public static SoundEffect GetSoundEffect(string filename)
        {
            return ContentManager.Load<SoundEffect>(filename);
        }
        public static Texture2D GetTexture(string filename)
        {
            Texture2D t = null;
            filename = filename.Replace("//", "/");
            if (m_Map.ContainsKey(filename))
            {

                    t = (Texture2D)m_Map[filename];

            }
            else
            {
                t  = ContentManager.Load<Texture2D>(filename);
            }

            t.Name = filename;

            return t;
        }

        public static TextureCube GetTextureCube(string filename)
        {
            TextureCube t = null;
            filename = filename.Replace("//", "/");
            if (m_Map.ContainsKey(filename))
            {

                t = (TextureCube)m_Map[filename];

            }
            else
            {
                t = ContentManager.Load<TextureCube>(filename);
            }

            t.Name = filename;

            return t;
        }
    }

}
