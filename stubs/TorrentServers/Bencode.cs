// Stand-in: bencoding of the .torrent files that the stand-in servers make and read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TorrentServers
{
    static class Bencode
    {
        public static byte[] Encode(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Write(stream, value);
                return stream.ToArray();
            }
        }

        private static void Write(MemoryStream stream, object value)
        {
            if (value is string)
            {
                value = Encoding.UTF8.GetBytes((string)value);
            }
            if (value is byte[])
            {
                byte[] bytes = (byte[])value;
                WriteText(stream, bytes.Length + ":");
                stream.Write(bytes, 0, bytes.Length);
            }
            else if (value is long || value is int)
            {
                WriteText(stream, "i" + value + "e");
            }
            else if (value is SortedDictionary<string, object>)
            {
                WriteText(stream, "d");
                foreach (KeyValuePair<string, object> pair in (SortedDictionary<string, object>)value)
                {
                    Write(stream, pair.Key);
                    Write(stream, pair.Value);
                }
                WriteText(stream, "e");
            }
            else
            {
                WriteText(stream, "l");
                foreach (object item in (IList)value)
                {
                    Write(stream, item);
                }
                WriteText(stream, "e");
            }
        }

        private static void WriteText(MemoryStream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Strings come back as byte[], integers as long, lists as List, dictionaries as
        /// SortedDictionary.
        /// </summary>
        public static object Decode(byte[] data, ref int position)
        {
            char kind = (char)data[position];
            if (kind == 'i')
            {
                int end = Array.IndexOf(data, (byte)'e', position);
                long number = long.Parse(Encoding.ASCII.GetString(data, position + 1, end - position - 1));
                position = end + 1;
                return number;
            }
            if (kind == 'l' || kind == 'd')
            {
                position++;
                List<object> list = new List<object>();
                SortedDictionary<string, object> dictionary = new SortedDictionary<string, object>(StringComparer.Ordinal);
                while (data[position] != 'e')
                {
                    object item = Decode(data, ref position);
                    if (kind == 'l')
                    {
                        list.Add(item);
                    }
                    else
                    {
                        dictionary[Encoding.UTF8.GetString((byte[])item)] = Decode(data, ref position);
                    }
                }
                position++;
                return kind == 'l' ? (object)list : dictionary;
            }
            int colon = Array.IndexOf(data, (byte)':', position);
            int length = int.Parse(Encoding.ASCII.GetString(data, position, colon - position));
            byte[] text = new byte[length];
            Array.Copy(data, colon + 1, text, 0, length);
            position = colon + 1 + length;
            return text;
        }

        /// <summary>
        /// A single-file .torrent of the name and size.
        /// </summary>
        public static byte[] TorrentFile(string name, long size, string announce)
        {
            SortedDictionary<string, object> info = new SortedDictionary<string, object>(StringComparer.Ordinal);
            info["name"] = name;
            info["length"] = size;
            info["piece length"] = 4194304L;
            // pieces holds one SHA-1 of the name, not a hash of each 4 MiB piece of real data as
            // in a BitTorrent file, so the torrent's pieces match no data.
            info["pieces"] = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(name));
            SortedDictionary<string, object> torrent = new SortedDictionary<string, object>(StringComparer.Ordinal);
            torrent["announce"] = announce;
            torrent["info"] = info;
            return Encode(torrent);
        }

        /// <summary>
        /// Reads the name, the size of all files and the info hash (upper-case hex) of a .torrent.
        /// </summary>
        public static void ReadTorrent(byte[] data, out string name, out long size, out string hash)
        {
            int position = 0;
            SortedDictionary<string, object> torrent = (SortedDictionary<string, object>)Decode(data, ref position);
            SortedDictionary<string, object> info = (SortedDictionary<string, object>)torrent["info"];
            name = Encoding.UTF8.GetString((byte[])info["name"]);
            size = 0;
            if (info.ContainsKey("length"))
            {
                size = (long)info["length"];
            }
            else
            {
                foreach (SortedDictionary<string, object> file in (List<object>)info["files"])
                {
                    size += (long)file["length"];
                }
            }
            // The hash is taken over the info dictionary encoded again, which equals the
            // BitTorrent info hash only when the file's info bytes were already in the form Encode
            // writes.
            hash = BitConverter.ToString(SHA1.Create().ComputeHash(Encode(info))).Replace("-", "");
        }
    }
}
