/*
 * Declares a component whose Start and Update run no code.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class ObjectHelper : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
