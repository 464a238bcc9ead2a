using UnityEngine;

// One page of the shop's scroll view: an avatar id, or a repair-kit id (negative).
public class ShopItem : MonoBehaviour
{
    public int id;
}
