/*
 * Two directions, horizontal or vertical, along which items are built up.
 */
using UnityEngine;
namespace Torbebex.Falcon.RUNTIME
{
    public enum eBuildUp
    {
        Horizontal,
        Vertical
    }
}
