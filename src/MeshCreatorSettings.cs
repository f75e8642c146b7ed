/*
 * Holds the parameters for building a mesh (a UV mode, a height, an inset and a texture size) and
 * is serializable so Unity can store it. The copy constructor and Clone copy all four fields. The
 * two-float constructor sets only height and inset, which leaves the UV mode at ConstantPixelSize
 * and the size at zero.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MeshCreatorSettings
{
    public enum enUVMode
    {
        ConstantPixelSize,
        ScaleToMatch,
        GreaterOrEqualHeight
    }

    public enUVMode uvModel = enUVMode.ConstantPixelSize;

    [Header("外圈厚度")]
    public float height;
    [Header("内圈大小")]
    public float frontInset;

    public Vector2 textureSzie;

    public MeshCreatorSettings() { }

    public MeshCreatorSettings(MeshCreatorSettings settings)
    {
        this.height = settings.height;
        this.frontInset = settings.frontInset;
        this.uvModel = settings.uvModel;
        this.textureSzie = settings.textureSzie;
    }

    public MeshCreatorSettings(float anUpperHeight, float anUpperInset)
    {
        this.height = anUpperHeight;
        this.frontInset = anUpperInset;
    }

    public void Merge(MeshCreatorSettings source)
    {
        if (source == null)
        {
            return;
        }

        // -1 marks a field as not set, and only an exact -1 is replaced. Example: this (-1, 0.2)
        // merged with source (0.5, 0.3) gives (0.5, 0.2). The UV mode and texture size are never
        // merged, and a null source changes nothing.
        if (this.height == -1)
        {
            this.height = source.height;
        }
        if (this.frontInset == -1)
        {
            this.frontInset = source.frontInset;
        }
    }

    public static MeshCreatorSettings Merge(MeshCreatorSettings target, MeshCreatorSettings source)
    {
        MeshCreatorSettings combinedSettings = new MeshCreatorSettings(target);
        combinedSettings.Merge(source);

        return combinedSettings;
    }

    public MeshCreatorSettings Clone()
    {
        MeshCreatorSettings retVal = new MeshCreatorSettings();
        retVal.height = this.height;
        retVal.frontInset = this.frontInset;
        retVal.uvModel = this.uvModel;
        retVal.textureSzie = this.textureSzie;
        return retVal;
    }

    public override string ToString()
    {
        return "upperHeight: " + height + " upperInset: " + frontInset;
    }
}
