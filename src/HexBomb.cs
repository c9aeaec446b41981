/*
 * Plays a bomb tile's explosion. StartBoom plays the appear sound and runs Boom, which grows the
 * bomb to normal hex scale in about a tenth of a second and then removes the given hex and its
 * connection. It then enables the explosion animation, plays the second sound 0.35 s later and
 * destroys the bomb 0.15 s after that.
 */
using System.Collections;
using UnityEngine;

public class HexBomb : MonoBehaviour
{
    private Animator hexBombAnimator;
    private AudioSource audioSource;
    private ConnectionManager connectionManager;

    public const int bombScore = 10;
    public AudioClip boomAppear;

    private void Awake()
    {
        hexBombAnimator = GetComponent<Animator>();
        connectionManager = GameObject.Find("ConnectionManager").GetComponent<ConnectionManager>();
    }

    public void StartBoom(Transform existHex)
    {
        // Boom uses this source, so it must only be started through StartBoom.
        audioSource = GetComponent<AudioSource>();
        audioSource.PlayOneShot(boomAppear);
        StartCoroutine(Boom(existHex));
    }

    private IEnumerator Boom(Transform existHex)
    {
        float t = 0;
        Vector3 startScale = transform.localScale;
        transform.GetComponent<SpriteRenderer>().sortingOrder = 1;
        while (t < 1f)
        {
            t += 10f * Time.deltaTime;
            transform.localScale = Vector3.Lerp(startScale, Hex.hexScale, t);
            yield return null;
        }

        // Unity's bool check also skips a hex that was already destroyed elsewhere.
        if (existHex)
        {
            connectionManager.RemoveConnection(existHex.gameObject.GetInstanceID());
            Destroy(existHex.gameObject);
        }

        hexBombAnimator.enabled = true;

        yield return new WaitForSeconds(.35f);

        audioSource.Play();

        yield return new WaitForSeconds(.15f);

        Destroy(gameObject);
    }

}
