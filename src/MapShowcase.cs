/*
 * Builds a BoundaryShape for one level inside a given UI container and replaces the previous one
 * on every Init. The wood material is loaded once and kept in a static field shared by all
 * instances. The shape gets three material slots; when the currently selected chapter has a
 * config, the middle slot gets a copy of that material textured with the chapter's shape image.
 */
using pb2;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameLogic;
using GameCore;
using GameCore.UIExtensions;

public class MapShowcase
{
    Transform shapeContainer;

    BoundaryShape boundaryShape;

    static Material shapeMat;

    public MapShowcase(Transform container)
    {
        shapeContainer = container;
    }

    public void Init(CLevelItem aLevelData)
    {
        if (shapeMat == null)
        {
            shapeMat = ABSystem.Instance.LoadImme(AbTag.Map, enResType.Material, "assets/bundle/game/materials/uishapewood.mat", true).resMaterial;
        }

        Clean();

        boundaryShape = CreateShape(aLevelData);
    }

    public void Clean()
    {
        if (boundaryShape != null)
            boundaryShape.Destroy();
    }

    BoundaryShape CreateShape(CLevelItem stageData)
    {
        GameObject boundaryGo = new GameObject("BoundaryShape");
        boundaryGo.layer = shapeContainer.gameObject.layer;
        BoundaryShape bShape = boundaryGo.AddComponent<BoundaryShape>();
        bShape.gameObject.SetActive(true);

        MeshCreatorSettings mcs = new MeshCreatorSettings(0.01f, 1);
        mcs.uvModel = MeshCreatorSettings.enUVMode.GreaterOrEqualHeight;
        var materials = new Material[] { shapeMat,shapeMat,shapeMat };
        var chapterID = UIMgr.Get<MapCtrl>(UUID.Map).model.curSelectChapter;
        var chapterCfg = GameDataMgr.Instance.cfg.GetChapterRes(chapterID);
        if (chapterCfg != null)
        {
            var asset = ABSystem.Instance.LoadImme(AbTag.Map, enResType.UITexture, "assets/bundle/sprites/chapter/shape/" + chapterCfg.Shape + ".png", true);
            // A copy is made so that setting the texture leaves the shared material unchanged,
            // both in the other slots and in other showcases.
            materials[1] = new Material(shapeMat);
            materials[1].mainTexture = asset.resTexture2D;
        }
      
        bShape.Init(null, stageData, mcs, true, materials);

        var shapeColor = bShape.shape.AddComponent<UIMeshRenderer>();
        // The mesh is drawn through the UI but takes no pointer raycasts.
        shapeColor.raycastTarget = false;

        // worldPositionStays false keeps the local position, rotation and scale the object was
        // created with.
        boundaryGo.transform.SetParent(shapeContainer, false);
        
        return bShape;
    }
}
