/*
 * Empty component; ExecuteInEditMode lets its Unity messages run in edit mode too.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI; //UI
using System.Net.Sockets; 

[System.Serializable] [ExecuteInEditMode]
public class DistributorController : UnityEngine.MonoBehaviour {

    public void Main () {
    }
	
}
