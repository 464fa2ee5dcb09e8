/*
 * Swaps the image's sprite between the connected and disconnected variants each time
 * HandleStateChange reports a connection state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CastButtonStateHandler : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private Sprite connectedSprite;
    [SerializeField] private Sprite disconnectedSprite;

    public void HandleStateChange(bool connected)
    {
        image.sprite = connected ? connectedSprite : disconnectedSprite;
    }
}
