/*
 * Opens or closes an item's card when the user touches a placed scenery item. On each new touch it
 * casts a ray from the main camera and, if the hit object has SceneryItemPrefabDetails, first
 * closes the card on every child of AppStateManager.anchoredContainer and then opens or closes the
 * hit item's card. While a selection exists, its card turns to face the camera on every frame.
 */
using UnityEngine;

public class CardSelector : MonoBehaviour
{
    GameObject arCam;
    Touch touch;
    AppStateManager appStateManager;
    GameObject selectedObject;

    /// <summary>
    /// Whether the last opened card is still open; a tap closes the hit item's card only when it
    /// is that card, and otherwise opens it.
    /// </summary>
    private bool cardOpened;

    // Start is called before the first frame update
    void Start()
    {
        arCam = GameObject.FindWithTag("MainCamera");
        appStateManager = FindObjectOfType<AppStateManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // Only the first touch is read, and only in the frame where it begins, so holding or
        // dragging a finger does not toggle again.
        if (Input.touchCount > 0)
        {
            touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                RaycastHit hit;
                if (Physics.Raycast(arCam.GetComponent<Camera>().ScreenPointToRay(touch.position), out hit))
                {
                    Debug.Log("hited touch begin");
                    
                    if (hit.collider.gameObject.GetComponent<SceneryItemPrefabDetails>() != null)
                    {
                        Animator hitedAnimator = hit.transform.gameObject.GetComponent<Animator>();
                        // Each child of the container must have an Animator and an "AR
                        // Card(Clone)" child, or this reset throws.
                        foreach (Transform instObject in appStateManager.anchoredContainer.transform)
                        {
                            Animator currentAnimator = instObject.GetComponent<Animator>();
                            instObject.transform.Find("AR Card(Clone)").gameObject.SetActive(false);
                            currentAnimator.Play("ScaleUp_Reversed");
                            currentAnimator.Play("Rotation");
                        }
                        
                        Debug.Log("hited " + hit.transform.gameObject.name);
                        selectedObject = hit.transform.gameObject;

                        if (cardOpened && SelectedItem.currentSelectedCard == selectedObject.transform.Find("AR Card(Clone)").gameObject)
                        {
                            hitedAnimator.Play("ScaleUp_Reversed");
                            selectedObject.transform.Find("AR Card(Clone)").gameObject.SetActive(false);
                            hitedAnimator.Play("Rotation");
                            cardOpened = false;
                        }
                        else
                        {
                            hitedAnimator.Play("ScaleUp");
                            // The target takes the item's own height, so the item turns only
                            // around the vertical axis to face the camera.
                            selectedObject.transform.LookAt(new Vector3(arCam.transform.position.x, selectedObject.transform.position.y, arCam.transform.position.z));
                            selectedObject.transform.Find("AR Card(Clone)").gameObject.SetActive(true);
                            SelectedItem.currentSelectedCard = selectedObject.transform.Find("AR Card(Clone)").gameObject;
                           
                            cardOpened = true;
                        }

                        

                    }
                    else
                    {
                        Debug.Log("not hited ");
                    }
                }
                else
                {
                    Debug.Log("not hited ");
                }



            }
        }

        // After the first selection this runs on every frame, and the card turns to face the
        // camera even when it is hidden.
        if (selectedObject != null)
        {
            selectedObject.transform.Find("AR Card(Clone)").gameObject.transform.LookAt(arCam.transform.position);
        }

    }
}
