/*
 * Cycles keyboard focus through a fixed list of Selectables with the Tab key. It starts from
 * currentIndex and skips objects that are inactive in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    public class SelectNavigator : MonoBehaviour
    {
        public Selectable[] selectables;
        public int currentIndex;
        private EventSystem es;


        private void Start()
        {
            if(selectables.Length == 0)
            {
                Debug.LogError("Error in SelectNavigator");
                return;
            }       
            es = EventSystem.current;
            // currentIndex must be a valid index into selectables when Start runs.
            es.SetSelectedGameObject(selectables[currentIndex].gameObject);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                Selectable nextSelectable = GetNextSelectable();
                if(nextSelectable != null)
                {
                    es.SetSelectedGameObject(nextSelectable.gameObject);
                }           
            }
        }


        private Selectable GetNextSelectable()
        {
            int times = 0;
            // Advances with wraparound until an active entry is found, taking at most
            // selectables.Length steps. Example: with three entries, index 2 and entry 0 inactive,
            // the index goes to 0, then 1, and entry 1 is returned.
            do
            {
                times++;
                currentIndex++;
                if(currentIndex >= selectables.Length)
                {
                    currentIndex =  0;
                }
            } while ((!selectables[currentIndex].gameObject.activeInHierarchy) && times < selectables.Length);


            if (times > selectables.Length)
            {
                return null;
            }
            return selectables[currentIndex];
            
        }



    }
}
