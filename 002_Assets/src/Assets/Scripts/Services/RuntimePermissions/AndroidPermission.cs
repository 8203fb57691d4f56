namespace Assets.Scripts.Services.RuntimePermissions
{
    // The names are those of android.permission.*
    public enum AndroidPermission
    {
        ACCESS_COARSE_LOCATION,
        WRITE_EXTERNAL_STORAGE
    }
}
