/*
 * Display styles for UIPublicIconItem.SetDate; they choose stars, fragment handling and count.
 */
namespace DalveTec.UI.Public
{
    public enum RoleCardIconType
    {
        Card,
        CardFragment,
        CardFragmentItemCount,
        Fragment,
        Items,
        Material,
        SignMaterial,
        DatePre,
    }
}
