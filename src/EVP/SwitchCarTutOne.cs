using UnityEngine;
namespace EVP
{
    public class SwitchCarTutOne : MonoBehaviour
    {

        public GameObject TH;
        public GameObject otherColl;
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// This logs the tag of whatever enters the trigger; untagged objects get no further
        /// handling.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            Debug.Log(other.gameObject.tag);
            if (other.gameObject.tag == "Untagged")
            {

            }
        }
    }
}
