// Stand-in for the delegates and result interfaces of Facebook.Unity (Facebook SDK for Unity).
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IShareResult : IResult { }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    // The one result the stand-in gives: no error, and a texture for a picture query.
    class Result : ILoginResult, IShareResult, IGraphResult
    {
        public string Error { get; set; }
        public Texture2D Texture { get; set; }
    }
}
