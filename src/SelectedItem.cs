/*
 * The card that CardSelector opened last.
 */
using UnityEngine;

public static class SelectedItem
{
    public static GameObject currentSelectedCard;
}
