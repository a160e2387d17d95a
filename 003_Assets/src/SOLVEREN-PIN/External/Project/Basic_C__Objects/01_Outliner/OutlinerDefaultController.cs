/*
 * Holds an Outliner reference behind a virtual property, with an empty virtual UpdateOutline that
 * derived controllers can override.
 */
using UnityEngine;

namespace Quarevo.SDK
{
    public class OutlinerDefaultController : MonoBehaviour
    {
        protected Outliner m_Outliner;
        public virtual Outliner outliner { get { return m_Outliner; } set { m_Outliner = value; } }

        public virtual void UpdateOutline()
        {
        }
    }
}
