using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public class SoundsManagerFolder : MonoBehaviour
	{
		public string id;

		private bool hasBeenRegistered = false;
        // Start is called before the first frame update
        void Start()
        {
            Register();
        }

        // Update is called once per frame
        void Update()
        {
        }

        private void OnDestroy()
        {
	        if (hasBeenRegistered)
	        {
		        SoundsManager.UnRegisterFolder(this);
	        }
        }

        public void Register()
        {
	        if (hasBeenRegistered == false)
	        {
		        SoundsManager.RegisterFolder(this);
	        }

	        hasBeenRegistered = true;
        }
    }
}
