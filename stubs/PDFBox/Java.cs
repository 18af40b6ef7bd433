// Stand-in for the Java class library parts that PDFBox under IKVM brings (java.*, javax.imageio):
// only the members this suite calls.
using System.Collections.Generic;
using System.IO;

namespace java.util
{
    public interface List : Collection
    {
        int size();
        object get(int index);
        bool add(object item);
        Iterator iterator();
    }

    public class ArrayList : List
    {
        private readonly System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();

        public int size() { return items.Count; }
        public object get(int index) { return items[index]; }
        public bool add(object item) { items.Add(item); return true; }
        public Iterator iterator() { return new ListIterator { Items = items.GetEnumerator() }; }
    }

    internal class ListIterator : Iterator
    {
        internal IEnumerator<object> Items;
        private bool? ahead;

        public bool hasNext()
        {
            if (ahead == null)
                ahead = Items.MoveNext();
            return ahead.Value;
        }

        public object next()
        {
            hasNext();
            ahead = null;
            // Past the end this returns null, while Java throws NoSuchElementException.
            return Items.Current;
        }
    }
}

namespace java.io
{
    public class File
    {
        internal readonly string Path;

        public File(string path) { Path = path; }
    }
}

namespace java.awt.image
{
    /// <summary>An image as the bytes of its file, read when the image was.</summary>
    public class BufferedImage
    {
        internal byte[] Data;
    }
}

namespace javax.imageio
{
    public class ImageIO
    {
        public static java.awt.image.BufferedImage read(java.io.File file)
        {
            // Unlike ImageIO, which decodes the image, this stub only keeps the file's raw bytes.
            return new java.awt.image.BufferedImage { Data = File.ReadAllBytes(file.Path) };
        }
    }
}
