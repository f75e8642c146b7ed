/*
 * Parses the manifest from a byte buffer, starting at the caller's offset, into a dictionary keyed
 * by exact asset name. The offset is moved past the manifest, so data that follows it in the same
 * buffer can be read next.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameCore
{
    /// <summary>
    /// The bundle manifest: an int version, an int count, then each asset name with its bundle name.
    /// </summary>
    public class AbResConfig
    {
        public AbController abCtrl;
        public int version;
        private readonly Dictionary<string, AbResItem> items = new Dictionary<string, AbResItem>();

        public void Read(byte[] data, ref int offset)
        {
            // Strings are read in BinaryReader's length-prefixed UTF-8 form.
            using (BinaryReader br = new BinaryReader(new MemoryStream(data, offset, data.Length - offset), Encoding.UTF8))
            {
                version = br.ReadInt32();
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    AbResItem item = new AbResItem();
                    item.assetName = br.ReadString();
                    item.abName = br.ReadString();
                    // If an asset name appears twice, the later entry replaces the earlier one.
                    items[item.assetName] = item;
                }
                // Adds the bytes consumed. For example, a manifest with a count of 0 advances the
                // offset by 8.
                offset += (int)br.BaseStream.Position;
            }
        }

        public AbResItem GetConfigItemByAssetName(string assetName)
        {
            AbResItem item;
            // Returns null when the name is not in the manifest.
            items.TryGetValue(assetName, out item);
            return item;
        }
    }
}
