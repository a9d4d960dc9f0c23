/*
 * Serializable int-backed enum of five states, disconnected as 0 through connected as 4.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable()]
public enum DropboxStatusType : int
{
    disconnected,
    getaccesstoken,
    connecting,
    folderselecting,
    connected,
}
