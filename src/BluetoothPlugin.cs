/*
 * Wraps a static Android Java class for Bluetooth advertising, scanning and searching behind a
 * singleton component. Every method returns at once while isDisable is true, which is its initial
 * value and the only one assigned in this class. In that state Init reports success without
 * touching Java. When enabled, OnInitialize must run first to create the Java class handle and
 * pass it this object's name, and OnCharacteristicRead forwards a received uid to any onReciveUid
 * subscriber.
 */
using UnityEngine;
public class BluetoothPlugin : MonoSingleton<BluetoothPlugin>
{
	AndroidJavaClass javaCalss;
    public delegate void OnReciveUid(string uid);
    public OnReciveUid onReciveUid;

    bool isDisable = true;
	
	public override void OnInitialize()
	{
        if (isDisable)
            return;
		javaCalss = new AndroidJavaClass("tw.cynelor.bluetoothplugin.BluetoothPlugin");
		javaCalss.SetStatic<string>("gameObject", name);
	}
    public void SetUid(string uid)
    {
        if (isDisable)
            return;
        javaCalss.SetStatic<string>("uid", uid);
        // Reads the field back from Java and logs it at error level.
        Debug.LogError(javaCalss.GetStatic<string>("uid"));
    }

    public bool Init()
    {
        if (isDisable)
            return true;
        return javaCalss.CallStatic<bool>("Init");
    }

    public void StartAdvertising()
    {
        if (isDisable)
            return;
        javaCalss.CallStatic("StartAdvertising");
    }
    public void StopAdvertising()
    {
        if (isDisable)
            return;
        javaCalss.CallStatic("StopAdvertising");
    }

    public void StartScan()
    {
        if (isDisable)
            return;
        javaCalss.CallStatic("StartScan");
    }

    public void StopScan()
    {
        if (isDisable)
            return;
        javaCalss.CallStatic("StopScan");
    }

    public void StartSearch()
    {
        if (isDisable)
            return;
        javaCalss.CallStatic("Search");
    }

    public void StopSearch()
    {
        if (isDisable)
            return;
        javaCalss.CallStatic("StopSearch");
    }

    public void OnCharacteristicRead(string uid)
    {
        if (isDisable)
            return;
        Debug.Log("OnCharacteristicRead:" + uid);
        if (onReciveUid != null)
            onReciveUid(uid);
    }
}
