/*
 * Shows queued achievement popups one after another. Show queues a title and star rank and starts
 * the display coroutine only when the queue was empty. The coroutine shows the head entry, swings
 * the inner panel in from 90 degrees, waits, then swings the outer panel out before dequeuing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementNotification : MonoBehaviour {
    const int STAR_COUNT = 3;

    tk2dTextMesh textMeshTitle = null;
    List<GameObject> stars;
    GameObject offsetOutter;
    GameObject offsetInner;

    Queue<string> titles = new Queue<string>();
    Queue<int> ranks = new Queue<int>();


    public void Show(string title, int rank) {
        titles.Enqueue(title);
        ranks.Enqueue(rank);
        // A count of one means nothing was queued before, so no coroutine is running yet;
        // otherwise the running loop reaches this entry.
        if (titles.Count == 1) {
            gameObject.SetActive(true);
            Coroutine.Create(this, CoroutineShow());
        }
    }

	void Awake () {
        textMeshTitle = gameObject.FindChild("OffsetOutter/OffsetInner/Title").GetComponent<tk2dTextMesh>();
        stars = new List<GameObject>();
        for (int i = 0; i < STAR_COUNT; ++i) {
            stars.Add(gameObject.FindChild("OffsetOutter/OffsetInner/Ribbon/Star #" + i));
        }
        offsetOutter = gameObject.FindChild("OffsetOutter");
        offsetInner = gameObject.FindChild("OffsetOutter/OffsetInner");
	}

    void Start() {
        gameObject.SetActive(false);
    }

    IEnumerator CoroutineShow() {
        do {
            // Left in the queue until it has been shown, so a Show meanwhile only queues.
            string title = titles.Peek();
            int rank = ranks.Peek();
            textMeshTitle.text = title;
            // Rank must be from 0 to STAR_COUNT; for example, rank 2 lights stars 0 and 1 and
            // hides star 2.
            for (int i = 0; i < rank; ++i) { stars[i].SetActive(true); }
            for (int i = rank; i < STAR_COUNT; ++i) { stars[i].SetActive(false); } 
            DalrilinAudio.Play("Achievement", false);
            offsetOutter.transform.eulerAngles = new Vector3(0, 0, 0);
            offsetInner.transform.eulerAngles = new Vector3(0, 0, 90);
            yield return RotateCoroutine.Decelerate(offsetInner, new Vector3(0, 0, 0), 0.5f);
            yield return 3.0f;
            yield return RotateCoroutine.Rotate(offsetOutter, new Vector3(0, 0, -90), 0.5f);
            titles.Dequeue();
            ranks.Dequeue();
        } while (ranks.Count > 0);
        gameObject.SetActive(false);
    }
}
