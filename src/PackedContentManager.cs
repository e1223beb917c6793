using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace PRIRATIX
{
    public class PackedContentManager : ContentManager
    {
        /// <summary>
        /// Represents information about a packed file
        /// </summary>
        public struct PackInfo
        {
            public PackInfo(string name, int offset, int size)
            {
                Name = name;
                Offset = offset;
                Size = size;
                Stream = null; 
            }
            public int Offset;
            public int Size;
            public string Name;
            public Stream Stream;
        }


        private byte[] m_AllData;
        //map of pack data. A "Pack.xml" file will map the files in the single .link file to a "virtual" stream
        private Dictionary<string, PackInfo> m_PackMap;
        public PackedContentManager()
            : base(MainGame.Get().Services)
        {

            #region XBOX_ONLY

            RootDirectory = "CharacterContent";

            XmlSerializer xSerializer = new XmlSerializer(typeof(PackInfo[]));
            PackInfo[] packedData = null;
            using (Stream stream = TitleContainer.OpenStream(Path.Combine(RootDirectory, "Pack.xml")))
                packedData = (PackInfo[])xSerializer.Deserialize(stream);
            m_AllData = ContentCacher.ReadAllBytes(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, RootDirectory), "*.link")[0]);

            m_PackMap = new Dictionary<string, PackInfo>();

            for (int i = 0; i < packedData.Length; ++i)
            {
                
                packedData[i].Stream = new MemoryStream(m_AllData,packedData[i].Offset,packedData[i].Size);
                m_PackMap.Add(packedData[i].Name.Replace(".xnb", ""), packedData[i]);
            }

            #endregion


        }
        //Little hack - With only a single image path the asset name (minus) extension is the same as the actual name we stored in the pack map
        protected override Stream OpenStream(string assetName)
        {
            assetName = Path.GetFileName(assetName);
            assetName = assetName.ToLower();
            
            return m_PackMap[assetName].Stream;
        }
        
        
    }
}
