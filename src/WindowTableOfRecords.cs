/*
 * Score table window that rebuilds its rows from ScoreController.instance.UserList on every Show.
 * Each entry is a "name:score" string; old rows under UserList are destroyed first, and a row is
 * spawned from Res.instance.userScore for each of the first 11 entries whose score is not "0".
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class windowTableOfRecords : ui_window
{
    public static windowTableOfRecords instance;
    
     public override void Awake()
     {
         base.Awake();
        
         instance = this;
     }

     public virtual void CreateList()
     {
         transform.localScale = Vector3.one;
         
        var go = transform.FindChild("window/content/up/UserList");
         
        foreach (Transform t in go)
            Destroy(t.gameObject);

        var l = ScoreController.instance.UserList();

        // Only the first 11 entries are read; a skipped zero score still uses its index, so its
        // 50-unit slot stays empty.
        for (var i = 0; i < Mathf.Min(l.Length,11); i++)
        {

            Text txt;
            var z = l[i];
            // Split at the first colon, e.g. "Ann:120" gives name "Ann" and score "120"; an entry
            // with no colon makes Substring throw.
            var name = z.Substring(0,z.IndexOf(":"));
            var sc   = z.Substring(z.IndexOf(":")+1);
            
            if (sc!="0")//user has a score
            {
                var u = (Instantiate(Res.instance.userScore) as GameObject).transform;
                u.SetParent(go);
                u.localPosition = new Vector3(0, -i * 50, 0);
                u.localScale = new Vector3(1, 1, 1);
            
                txt = u.FindChild("name").GetComponent(typeof(Text)) as Text;
                txt.text = name;
                 
                txt = u.FindChild("score").GetComponent(typeof(Text)) as Text;
                txt.text = sc;
            }
         }
     }

     public override void Show()
     {
         clickManager.instance.Lock(transform);

         CreateList();
         
         base.Show();
     }
     
     public override void Hide()
     {
         clickManager.instance.Unlock();

         base.Hide();
     }

     public virtual void Close()
     {
        Hide();
     }
}
