using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;

namespace ContentPipeline
{
    /// <summary>
    /// A placeholder source: the lines of a small text file, split into words, without blank lines
    /// and '#' comments. The processors of this assembly each read their own line keywords.
    /// </summary>
    public class TextSource
    {
        public string FileName;
        public ContentIdentity Identity;
        public List<string[]> Lines = new List<string[]>();

        public static TextSource Read(string fileName)
        {
            TextSource source = new TextSource();
            source.FileName = Path.GetFullPath(fileName);
            source.Identity = new ContentIdentity(source.FileName);
            foreach (string line in File.ReadAllLines(fileName))
            {
                int comment = line.IndexOf('#');
                string text = comment >= 0 ? line.Substring(0, comment) : line;
                string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                    source.Lines.Add(words);
            }
            return source;
        }

        /// <summary>
        /// A path written in the file, relative to the file's folder.
        /// </summary>
        public string Resolve(string relativePath)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(FileName), relativePath));
        }

        public static float F(string[] words, int index)
        {
            return float.Parse(words[index], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Imports the placeholder text sources: skinned models (.skinmodel), animation clips (.clip)
    /// and plain models built from boxes and spheres (.mesh).
    /// </summary>
    [ContentImporter(".skinmodel", ".clip", ".mesh", DisplayName = "Placeholder Text Source", DefaultProcessor = "MeshModelProcessor")]
    public class TextSourceImporter : ContentImporter<TextSource>
    {
        public override TextSource Import(string filename, ContentImporterContext context)
        {
            return TextSource.Read(filename);
        }
    }
}
