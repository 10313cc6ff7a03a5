using UnityEngine;
using UnityEngine.SceneManagement ;

/// <summary>
/// Sits on a trigger inside a level piece. When a "GeneratePath" collider reaches it, it stacks the
/// next piece above and removes itself.
/// </summary>
public class GenerateBuild : MonoBehaviour
{
    public int randomNo ;
    public float distance ;
    public static int LastNo  ;
    public GameObject LevelParent ;
    GameObject NextPrefab ;

    void Start()
    {
        RandomValue() ;
        LevelParent = GameManager.Instance.LevelsParent ;
    }
    
    public void OnTriggerEnter( Collider Path )
    {
        if( Path.gameObject.tag == "GeneratePath") 
        {
            // Difficulty bands by elapsed play time: up to 30 s is easy, 30 to 90 s is medium, and
            // over 90 s is hard.
            if( GameManager.Instance.Timer > 0 && GameManager.Instance.Timer <= 30  )
            {
                // randomNo is drawn from the easy array's length. The medium and hard arrays need
                // at least that many entries.
                NextPrefab =  GameManager.Instance.LevelPrefabEasy[randomNo] ;               
            }

            else if( GameManager.Instance.Timer > 30 && GameManager.Instance.Timer <= 90 ) 
            {
                NextPrefab = GameManager.Instance.LevelPrefabMedium[randomNo] ; 
            }

            else if( GameManager.Instance.Timer > 90)
            {
                NextPrefab = GameManager.Instance.LevelPrefabHard[randomNo] ; 
            }
                
            // The new piece is placed 43.88 units above this trigger's parent, with the same x, z
            // and rotation.
            GameObject NextPiece =  Instantiate( NextPrefab , new Vector3( transform.parent.position.x , transform.parent.position.y + 43.88f , transform.parent.position.z) , transform.parent.rotation) ;
            // SetParent removes the child from NextPiece, so the old child 1 becomes child 0. The
            // second call therefore moves the next child, into LevelParent's child 1, which turns
            // with the touch pad.
            NextPiece.transform.GetChild(0).SetParent( LevelParent.transform.GetChild(0 ) ) ;
            NextPiece.transform.GetChild(0).SetParent( LevelParent.transform.GetChild(1) ) ;
            Destroy(this.gameObject) ;
        }
    }

    /// <summary>
    /// Draws again until the index differs from the previous one, so the same piece does not come
    /// twice in a row while there is more than one to choose from.
    /// </summary>
    public void RandomValue()
    {
        randomNo = UnityEngine.Random.Range(0 , GameManager.Instance.LevelPrefabEasy.Length) ;
        if( LastNo == randomNo && GameManager.Instance.LevelPrefabEasy.Length > 1)
        {
            RandomValue() ;
        }
        else
        {
            LastNo = randomNo ;
        }
    }
}
