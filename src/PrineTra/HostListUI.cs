/*
 * Keeps the discovered hosts that match this app's id and rebuilds the button list from them. Each
 * update clears every child of the layout. It then clones the template once per host, parents the
 * clone without keeping world position, passes it the host info and activates it. Disabling the
 * component clears the buttons.
 */
using UnityEngine;
using nlib;
using System.Collections.Generic;

namespace PrineTra
{
	public class HostListUI : MonoBehaviour 
    {
        public Transform layoutUI;
        public Transform hostButtonUI;

        List<CustomDiscoveryServiceInfo> appDiscoveryInfo = new List<CustomDiscoveryServiceInfo>();
		
        public void UpdateDiscoveryInfo(List<CustomDiscoveryServiceInfo> discoveryInfo)
        {
            appDiscoveryInfo.Clear();
            foreach(CustomDiscoveryServiceInfo info in discoveryInfo)
            {
                if(info.gameId == GlobalHelper.remoteAppId)
                {
                    appDiscoveryInfo.Add(info);
                }
            }
            UpdateUI();
        }
        
        void UpdateUI()
        {
            ClearUI();
            foreach(CustomDiscoveryServiceInfo info in appDiscoveryInfo)
            {
                Transform host = Instantiate(hostButtonUI);
                host.SetParent(layoutUI,false);
                host.GetComponent<HostButtonUI>().SetAppInfo(info);
                host.gameObject.SetActive(true);
            }
        }

        void ClearUI()
        {
            // GetComponentsInChildren returns layoutUI itself along with all nested descendants,
            // so the check keeps the root from being destroyed.
            foreach(Transform t in layoutUI.transform.GetComponentsInChildren<Transform>())
            {
                if(t != layoutUI)
                {
                    Destroy(t.gameObject);
                }
            }
        }

        void OnDisable()
        {
            ClearUI();
        }
    }
}
