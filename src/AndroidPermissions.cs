/*
 * Checks and requests the READ_EXTERNAL_STORAGE permission through PermissionGranterUnity.
 * Requests can go one at a time or as a batch, and both report each result to OnPermissionResult,
 * which only logs it.
 */
using PartaGames.Android;
using UnityEngine;

public class AndroidPermissions : MonoBehaviour
{
    static readonly string READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";

    public bool HasPermission()
    {
        return PermissionGranterUnity.IsPermissionGranted(READ_EXTERNAL_STORAGE);
    }

    public void RequestPermission()
    {
        PermissionGranterUnity.GrantPermission(READ_EXTERNAL_STORAGE, OnPermissionResult);
    }

    /// <summary>
    /// Same single permission as RequestPermission, sent through the list-based API.
    /// </summary>
    public void RequestPermissionBatch()
    {
        string[] request = { READ_EXTERNAL_STORAGE };
        PermissionGranterUnity.GrantPermissions(request, OnPermissionResult);
    }

    public void OnPermissionResult(string permissionName, bool isGranted)
    {
        Debug.Log(ResourceLoader.GetCachedString(16400) + permissionName + ResourceLoader.GetCachedString(16614) + (isGranted ? " Granted" : " Denied"));
    }
}
