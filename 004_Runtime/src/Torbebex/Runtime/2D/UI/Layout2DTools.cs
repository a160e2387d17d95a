using UnityEngine;
namespace Torbebex.Falcon.RUNTIME
{
    public enum eScreenOrigin
    {
        TopLeft,//in unity (0,0) is bottom left
        DownLeft,
        TopRight,
        DownRight
    }
}
