/*
 * A sliding-tile puzzle on a fieldSize×fieldSize grid of UI images. Start numbers the Image
 * children of "field" from 1, stores them row by row in field and gives each one a click trigger;
 * a cell left without a tile stays null and is the gap. Mix shuffles the tiles by legal moves, and
 * Draw places each tile at Pos. OnClick moves a clicked tile into an adjacent gap in the array at
 * once, then Animating slides it there while the animating flag blocks further clicks.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class mgBarleyBreak : MonoBehaviour
{
    public int buttonSize;
    public int borderSize;
    public int fieldSize;
    /// <summary>
    /// Indexed [column, row]; a null entry marks the empty cell.
    /// </summary>
    public Transform[,] field;

    bool animating;

    /// <summary>
    /// Defaults for a 3×3 board of 100-unit tiles with 1-unit gaps; serialized Inspector values
    /// replace them.
    /// </summary>
    public mgBarleyBreak()
    {
        this.buttonSize = 100;
        this.borderSize = 1;
        this.fieldSize = 3;
    }

    public virtual void Start()
    {
        field = new Transform[fieldSize, fieldSize];

        Vector2 ij = Vector2.zero;
        int count = 1;
        foreach (Image img in transform.FindChild("field").GetComponentsInChildren(typeof(Image)))
        {
            Transform tr = img.transform;
            Text t = (Text)tr.GetChild(0).GetComponent(typeof(Text));
            t.text = (count++).ToString();
            field[(int)ij.x, (int)ij.y] = tr;
            // Fills left to right, then wraps; with fieldSize 3 the fourth image goes to (0, 1).
            if (ij.x < fieldSize - 1)
            {
                ij.x++;
            }
            else
            {
                ij.x = 0;
                ij.y++;
            }
            EventTrigger.Entry e = new EventTrigger.Entry();
            e.eventID = EventTriggerType.PointerClick;
            e.callback.AddListener((data)=>OnClick(img.transform));
              
            EventTrigger trigger = (EventTrigger)tr.gameObject.AddComponent(typeof(EventTrigger));
            // Replaces the trigger's entry list so it holds only this click entry.
            trigger.delegates = new System.Collections.Generic.List<EventTrigger.Entry>();
            trigger.delegates.Add(e);
        }
        Mix();
        Draw();
    }

    /// <summary>
    /// Step is 101 with the defaults, and the centring offset is (3-1)*101/2 = 101. So (0,0) maps
    /// to (-101, 101) and (2,2) to (101, -101), with rows going downward. The integer division
    /// truncates for even sizes, for example 3*101/2 = 151.
    /// </summary>
    public virtual Vector2 Pos(int x, int y)
    {
        return new Vector2(x * (buttonSize + borderSize), -y * (buttonSize + borderSize))
        - new Vector2(1, -1) * ((fieldSize - 1) * (buttonSize + borderSize) / 2);
    }

    public virtual void Mix()
    {
        // 100 random slides of a neighbouring tile into the empty cell, so the result stays
        // solvable.
        for (int i = 0; i < 100; i++)
        {
            // GetCell(null) finds the gap.
            Vector2 pos1 = GetCell(null);
            Vector2 dir = UnityEngine.Random.value < 0.5f ? new Vector2(1, 0) : new Vector2(0, 1);
            Vector2 pos2 = pos1 + (UnityEngine.Random.value < 0.5f ? dir : -dir);
            // Moves that would leave the board are skipped, so fewer than 100 swaps may happen.
            if (pos2.x >= 0 && pos2.x < fieldSize && pos2.y >= 0 && pos2.y < fieldSize)
            {
                Swap(pos1, pos2);
            }
        }
    }

    /// <summary>
    /// Updates only the array; tile positions change in Draw or Animating.
    /// </summary>
    public virtual void Swap(Vector2 pos1, Vector2 pos2)
    {
        Transform tmp = field[(int)pos1.x, (int)pos1.y];
        field[(int)pos1.x, (int)pos1.y] = field[(int)pos2.x, (int)pos2.y];
        field[(int)pos2.x, (int)pos2.y] = tmp;
    }

    public virtual void Draw()
    {
        for (int i = 0; i < fieldSize; i++)
        {
            for (int j = 0; j < fieldSize; j++)
            {
                if (field[j, i] != null)
                {
                    field[j, i].localPosition = Pos(j, i);
                }
            }
        }
    }

    public virtual void OnClick(Transform t)
    {
        if (animating)
        {
            return;
        }

        // (-1,-1) means the transform is not on the board.
        Vector2 pos1 = GetCell(t);
        if (pos1 == new Vector2(-1, -1))
        {
            return;
        }

        Vector2[] dPos = new Vector2[]{
			new Vector2(-1, 0), new Vector2(1, 0),
			new Vector2(0, -1), new Vector2(0, 1)
		};
        Vector2 pos2 = Vector2.zero;
        foreach (Vector2 p in dPos)
        {

            pos2 = pos1 + p;
            if (pos2.x >= 0
                && pos2.x < fieldSize
                && pos2.y >= 0
                && pos2.y < fieldSize
                && field[(int)pos2.x, (int)pos2.y] == null)
            {
                // The array changes before the slide starts, so GetCell already reports the new
                // layout.
                Swap(pos1, pos2);
                animating = true;
                break;
            }
        }
        // No adjacent gap, so the click does nothing.
        if (!animating)
        {
            return;
        }

        StartCoroutine(Animating(t, pos1, pos2));
    }

    IEnumerator Animating(Transform t, Vector2 pos1, Vector2 pos2)
    {
        float tmr = 0;
        Vector2 posFrom = this.Pos((int)pos1.x, (int)pos1.y);
        Vector2 posTo = this.Pos((int)pos2.x, (int)pos2.y);

        while (tmr < 1)
        {
            // Multiplying by 3 makes a slide take about a third of a second.
            tmr += Time.deltaTime * 3;
            // A sine ease-out; tmr can overshoot 1 on the final frame, so it is clamped to land
            // on the target.
            t.localPosition = Vector2.Lerp(posFrom, posTo, Mathf.Sin(Mathf.Clamp01(tmr) * Mathf.PI / 2));
            yield return null;
        }
        animating = false;
    }

    public virtual Vector2 GetCell(Transform t)
    {
        // Scans row by row and returns the first match.
        for (int i = 0; i < fieldSize; i++)
        {
            for (int j = 0; j < fieldSize; j++)
            {
                if (field[j, i] == t)
                {
                    return new Vector2(j, i);
                }
            }
        }
        return new Vector2(-1, -1);
    }
}
