/*
 * Sets up the "game" asset-bundle controller. Init loads the resource config, then loads and warms
 * up a shader variant collection, and finally passes the config result to the caller.
 * LoadBundleConfig chooses between the config shipped in the package and a copy in the writable
 * folder. It compares the version number at the start of each file and stores the chosen config in
 * resConfig.
 */
using System;
using UnityEngine;

namespace GameCore
{
    public class AbGameCtrl : AbController
    {
        public AbGameCtrl() : base("game")
        {
        }

        public void Init(Action<bool> callback = null)
        {
            int time = Environment.TickCount;
            // LoadBundleConfig calls back before it returns on every path, so the shader load
            // below runs synchronously inside Init.
            LoadBundleConfig((bSuc) =>
            {
                time = Environment.TickCount - time;

                time = Environment.TickCount;
                ShaderVariantCollection shaderVariant = this.LoadImme("Shader", enResType.SHADERVARIANT, "assets/bundle/shaders/ShaderVariants.shaderVariants", true).resObject as ShaderVariantCollection;
                // WarmUp makes Unity prepare every variant in the collection now, not on first
                // use.
                shaderVariant.WarmUp();
                time = Environment.TickCount - time;
             
                if (callback != null)
                {
                    callback(bSuc);
                }
            });
        }

        public void LoadBundleConfig(Action<bool> callback = null)
        {
            // There is nothing to read when bundles are disabled or a config is already loaded, so
            // success is reported at once and a second call does no file work.
            if (!ABSystemBase.Instance.isUseAssetBundle || resConfig != null)
            {
                if (callback != null)
                {
                    callback(true);
                }
                return;
            }

            bool bSuc = true;
            string sname = GameUtility.WritablePath + "/ab/" + GameUtility.Platform + "/" + this.rootPath + "config.ab";
            try
            {
                byte[] data = CFileManager.ReadRawFile("ab/" + GameUtility.Platform + "/" + this.rootPath + "config.ab");
                if (data != null)
                {
                    int offset = 0;
                    AbResConfig tConfig = new AbResConfig();
                    bool bUsePackCfg = true;
                    // Both files begin with an int version read by ReadInt. The writable copy is
                    // used only when it is strictly newer: packaged 5 against writable 6 uses the
                    // writable file, while 5 against 5 falls through to the packaged one.
                    if (CFileManager.IsFileExist(sname))
                    {
                        offset = 0;
                        int offsetC = 0;
                        byte[] dataC = CFileManager.ReadFile(sname);
                        int nResVersion = CMemoryManager.ReadInt(data, ref offset);
                        int nResVersionC = CMemoryManager.ReadInt(dataC, ref offsetC);
                        if (nResVersionC > nResVersion)
                        {
                            bUsePackCfg = false;
                            // The offset is reset to 0 because Read parses from the start of the
                            // file, version field included.
                            offsetC = 0;
                            AbResConfig cConfig = new AbResConfig();
                            cConfig.abCtrl = this;
                            cConfig.Read(dataC, ref offsetC);
                            resConfig = cConfig;
                        }
                    }

                    if (bUsePackCfg)
                    {
                        tConfig.abCtrl = this;
                        offset = 0;
                        tConfig.Read(data, ref offset);
                        resConfig = tConfig;
                        // Once the packaged config is adopted, the file or folder at abUri plus
                        // rootPath is deleted.
                        CFileManager.DeleteFile(AbUtility.abUri + rootPath);
                    }
                }
                else
                {
                    bSuc = false;
                }
            }
            catch (Exception)
            {
                bSuc = false;
            }

            if (callback != null)
            {
                callback(bSuc);
            }
        }
    }
}
