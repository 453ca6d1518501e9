/*
 * Declares a MonoBehaviour that has no members.
 */
using UnityEngine;
using UnityEngine.UI;
using NativeComm;

public class MainUI: MonoBehaviour{



}
