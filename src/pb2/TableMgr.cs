/*
 * Loads configuration tables from byte assets the first time they are used and keeps them for the
 * life of the instance. Each list property passes its wrapper type's name to Deserialize, which
 * uses that name both as the asset key and as the file stem under the config folder. Deserialize
 * reads the bytes, calls Release, and parses them with protobuf-net. The map properties read the
 * list properties, not the fields, so the first map access also loads the table, and the lookup
 * methods read the maps. No call order is required, because each member loads what it needs when
 * first touched.
 */
using System.Collections.Generic;
using UnityEngine;
using GameCore;

namespace pb2 {

    public class TableMgr {

        /// <summary>
        /// These fields start null. A null value is what tells each property below that its table
        /// has not been loaded yet.
        /// </summary>
        private List<t_Localization> _Localization;
        private List<t_Item> _Item;
        private List<t_Particle> _Particle;
        private List<t_Singin> _Singin;
        private List<t_Offers> _Offers;
        private List<t_Coins> _Coins;
        private List<t_Effect2D> _Effect2D;
        private List<t_Effect3D> _Effect3D;
        private List<t_GuideTips> _GuideTips;
        private List<t_GameSetting> _GameSetting;
        private List<t_OnlineGift> _OnlineGift;
        private List<t_ChapterRes> _ChapterRes;

        public List<t_Localization> Localization {
            get {
                // The null check means the asset is parsed only once while the result is non-null.
                // If the wrapper ever yields a null list, the field stays null and the next access
                // loads and parses the asset again.
                if (_Localization == null) {
                    // The string must equal the wrapper type's name because Deserialize builds the
                    // file path from it. For example, "t_LocalizationList" resolves to
                    // assets/bundle/data/config/t_LocalizationList.bytes.
                    _Localization = Deserialize<t_LocalizationList>("t_LocalizationList").list;
                }
                return _Localization;
            }
        }

        public List<t_Item> Item {
            get {
                if (_Item == null) {
                    _Item = Deserialize<t_ItemList>("t_ItemList").list;
                }
                return _Item;
            }
        }

        public List<t_Particle> Particle {
            get {
                if (_Particle == null) {
                    _Particle = Deserialize<t_ParticleList>("t_ParticleList").list;
                }
                return _Particle;
            }
        }

        public List<t_Singin> Singin {
            get {
                if (_Singin == null) {
                    _Singin = Deserialize<t_SinginList>("t_SinginList").list;
                }
                return _Singin;
            }
        }

        public List<t_Offers> Offers {
            get {
                if (_Offers == null) {
                    _Offers = Deserialize<t_OffersList>("t_OffersList").list;
                }
                return _Offers;
            }
        }

        public List<t_Coins> Coins {
            get {
                if (_Coins == null) {
                    _Coins = Deserialize<t_CoinsList>("t_CoinsList").list;
                }
                return _Coins;
            }
        }

        public List<t_Effect2D> Effect2D {
            get {
                if (_Effect2D == null) {
                    _Effect2D = Deserialize<t_Effect2DList>("t_Effect2DList").list;
                }
                return _Effect2D;
            }
        }

        public List<t_Effect3D> Effect3D {
            get {
                if (_Effect3D == null) {
                    _Effect3D = Deserialize<t_Effect3DList>("t_Effect3DList").list;
                }
                return _Effect3D;
            }
        }

        public List<t_GuideTips> GuideTips {
            get {
                if (_GuideTips == null) {
                    _GuideTips = Deserialize<t_GuideTipsList>("t_GuideTipsList").list;
                }
                return _GuideTips;
            }
        }

        public List<t_GameSetting> GameSetting {
            get {
                if (_GameSetting == null) {
                    _GameSetting = Deserialize<t_GameSettingList>("t_GameSettingList").list;
                }
                return _GameSetting;
            }
        }

        public List<t_OnlineGift> OnlineGift {
            get {
                if (_OnlineGift == null) {
                    _OnlineGift = Deserialize<t_OnlineGiftList>("t_OnlineGiftList").list;
                }
                return _OnlineGift;
            }
        }


        public List<t_ChapterRes> ChapterRes {
            get {
                if (_ChapterRes == null) {
                    _ChapterRes = Deserialize<t_ChapterResList>("t_ChapterResList").list;
                }
                return _ChapterRes;
            }
        }
        

        /// <summary>
        /// The class constraint lets ret start as null, and IExtensible limits T to the generated
        /// protobuf contract types. The method returns null instead of throwing when parsing fails.
        /// </summary>
        public static T Deserialize<T>(string name) where T : class, ProtoBuf.IExtensible {
            // The bytes are read on the very next line, so the asset must be available as soon as
            // this call returns.
            GameCore.CAsset asset = ABSystem.game.LoadImme(name, enResType.ConfigByte, "assets/bundle/data/config/" + name + ".bytes", true);
            // The bytes are taken out before Release is called, and only this local array is used
            // after that.
            byte[] bytes = asset.resTextAsset.bytes;
            asset.Release(name, true);
            T ret = null;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes)) {
                try {
                    // Any exception from the parse, such as truncated or mismatched data, is
                    // caught and discarded, which leaves ret null.
                    ret = ProtoBuf.Serializer.Deserialize<T>(ms);
                }
                catch (System.Exception) {
                    
                }
            }
            return ret;
        }

        /// <summary>
        /// This map is built from Item on first access and stays sorted by ID in ascending order.
        /// </summary>
        private SortedList<int, t_Item> _ItemMap;
        public SortedList<int, t_Item> ItemMap {
            get {
                if (_ItemMap == null) {
                    _ItemMap = new SortedList<int, t_Item>();
                    foreach (var item in Item) {
                        // Rows with ID 0 are skipped, and 0 is also what a row with no ID in the
                        // data reads back as. Add throws ArgumentException if two non-zero rows
                        // share an ID, so IDs must be unique.
                        if(item.ID != 0)
                        _ItemMap.Add(item.ID, item);
                    }
                }
                return _ItemMap;
            }
        }

        /// <summary>
        /// Returns null both for an unknown ID and for 0, because rows with ID 0 never enter the
        /// map.
        /// </summary>
        public t_Item GetItemById(int vId) {
            t_Item item;
            if (this.ItemMap.TryGetValue(vId, out item))
                return item;
            
            return null;
        }




        private SortedList<int, t_GameSetting> _GameSettingMap;

        public SortedList<int, t_GameSetting> GameSettingMap {
            get {
                if (_GameSettingMap == null) {
                    _GameSettingMap = new SortedList<int, t_GameSetting>();
                    foreach (var item in GameSetting) {
                        // This uses the same rule as ItemMap: zero IDs are dropped and a duplicate
                        // ID throws.
                        if (item.ID != 0)
                            _GameSettingMap.Add(item.ID, item);
                    }
                }
                return _GameSettingMap;
            }
        }

        public t_GameSetting GetGameSettingById(int vId) {
            t_GameSetting item;
            if (this.GameSettingMap.TryGetValue(vId, out item))
                return item;
            
            return null;
        }


        private SortedList<int, t_GuideTips> _GuideTipsMap;
        public SortedList<int, t_GuideTips> GuideTipsMap {
            get {
                if (_GuideTipsMap == null) {
                    _GuideTipsMap = new SortedList<int, t_GuideTips>();
                    foreach (var item in GuideTips) {
                        if(item.id != 0)
                        _GuideTipsMap.Add(item.id, item);
                    }
                }
                return _GuideTipsMap;
            }
        }

        /// <summary>
        /// Unlike the other lookups, a miss never returns null here; it falls back to a tip chosen
        /// at random from the map.
        /// </summary>
        public t_GuideTips GetGuideTips(int vId) {
            t_GuideTips item;
            if (this.GuideTipsMap.TryGetValue(vId, out item))
                return item;
            var values = GuideTipsMap.Values;
            // Random.Range with int bounds excludes the upper bound, so with 5 tips the index runs
            // from 0 to 4. If the map is empty, Range(0, 0) returns 0 and the indexer throws, so
            // this needs at least one row with a non-zero id.
            return values[UnityEngine.Random.Range(0, values.Count)];
        }

        private SortedList<int, t_ChapterRes> _ChapterResMap;
        public SortedList<int, t_ChapterRes> ChapterResMap {
            get {
                if (_ChapterResMap == null) {
                    _ChapterResMap = new SortedList<int, t_ChapterRes>();
                    foreach (var item in ChapterRes) {
                        if(item.ID != 0)
                        _ChapterResMap.Add(item.ID, item);
                    }
                }
                return _ChapterResMap;
            }
        }

        /// <summary>
        /// Returns null for an unknown ID and for 0.
        /// </summary>
        public t_ChapterRes GetChapterRes(int vId) {
            t_ChapterRes item;
            if (this.ChapterResMap.TryGetValue(vId, out item))
                return item;
            return null;
        }


        /// <summary>
        /// This map uses the same zero-ID filter and unique-ID rule, but it is exposed only as the
        /// SortedList, with no Get method of its own.
        /// </summary>
        private SortedList<int, t_Coins> _coinsMap;
        public SortedList<int, t_Coins> CoinsMap {
            get {
                if (_coinsMap == null) {
                    _coinsMap = new SortedList<int, t_Coins>();
                    foreach (var item in Coins) {
                        if(item.ID != 0)
                        _coinsMap.Add(item.ID, item);
                    }
                }
                return _coinsMap;
            }
        }


        /// <summary>
        /// This field backs OffersMap and is filled from Offers with the same zero-ID filter and
        /// unique-ID rule as the maps above.
        /// </summary>
        private SortedList<int, t_Offers> _offers;
        public SortedList<int, t_Offers> OffersMap {
            get {
                if (_offers == null) {
                    _offers = new SortedList<int, t_Offers>();
                    foreach (var item in Offers) {
                        if(item.ID != 0)
                        _offers.Add(item.ID, item);
                    }
                }
                return _offers;
            }
        }
    }

}
