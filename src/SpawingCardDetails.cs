/*
 * Holds the title, description and warning type submitted in the card form until placement reads
 * them back. All three start as empty strings and are overwritten on each form submit.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawingCardDetails : MonoBehaviour
{
    private string cardTitle ="";
    private string cardWarningType ="";
    private string cardDescription = "";

    public List<Sprite> warningTypeSprites = new List<Sprite>();

    public void SetCurrentCardTitle(string title) { cardTitle = title; }
    public void SetCurrentCardDescription(string desciption) { cardDescription = desciption; }
    public void SetCurrentCardWarningType(string type) { cardWarningType = type; }

    public string GetCardTitle() { return cardTitle; }
    public string GetCardWarningType() { return cardWarningType; }
    public string GetCardDescription() { return cardDescription; }


}
