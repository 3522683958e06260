/*
 * Shows one page of a fixed array at a time and moves between pages with the Next and Previous
 * buttons, writing the position as "current/total" into a text label. Start hides every page and
 * then shows the first one. Listeners are added in OnEnable and removed in OnDisable, so toggling
 * the object never stacks duplicate handlers. SelectFirstPage and SelectSecondPage jump straight
 * between the first two pages.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageSelector : MonoBehaviour
{

    [SerializeField] Button NextPageButton;
    [SerializeField] Button PreviousPageButton;
    [SerializeField] Text pageCounter;
    [SerializeField] GameObject[] Pages;

    /// <summary>
    /// Zero-based index of the visible page; it starts at 0 to match the first page shown in Start.
    /// </summary>
    byte currentActivePage;

    private void Start()
    {
        foreach (var page in Pages)
            page.SetActive(false);
        Pages[0].SetActive(true);
        PreviousPageButton.interactable = false;
    }


    private void OnEnable()
    {
        NextPageButton.onClick.AddListener(NextPage);
        PreviousPageButton.onClick.AddListener(PreviousPage);
    }


    private void OnDisable()
    {
        NextPageButton.onClick.RemoveListener(NextPage);
        PreviousPageButton.onClick.RemoveListener(PreviousPage);
    }
   


    void NextPage()  
    {       
        PreviousPageButton.interactable = true;
        // The bounds check keeps the index inside the array even if Next is clicked on the last
        // page.
        if (currentActivePage < Pages.Length - 1)
        {
            Pages[currentActivePage].SetActive(false);
            currentActivePage++;
            Pages[currentActivePage].SetActive(true);
        }
        // Example: with 3 pages, moving from index 1 to index 2 reaches Pages.Length - 1, so Next
        // is greyed out.
        if (currentActivePage == Pages.Length - 1)
        {
            NextPageButton.interactable = false;
        }
        UpdatePageCounter(); 
    }

    void PreviousPage()    
    {       
        NextPageButton.interactable = true;
        if (currentActivePage > 0)
        {
            Pages[currentActivePage].SetActive(false);
            currentActivePage--;
            Pages[currentActivePage].SetActive(true);
        }
        if (currentActivePage == 0)
        {
            PreviousPageButton.interactable = false;
        }
        UpdatePageCounter();
    }

    public void SelectSecondPage()
    {
        
        PreviousPageButton.interactable = true;
        Pages[0].SetActive(false);
        currentActivePage = 1;
        Pages[1].SetActive(true);
        // After this jump Next is disabled, as it would be on a last page.
        NextPageButton.interactable = false;
        UpdatePageCounter();

    }

    public void SelectFirstPage()
    {

        PreviousPageButton.interactable = false;
        Pages[1].SetActive(false);
        currentActivePage = 0;
        Pages[0].SetActive(true);
        NextPageButton.interactable = true;
        UpdatePageCounter();

    }

    void UpdatePageCounter()
    {
        // The integer addition runs before the string concatenation, so index 0 of 4 pages shows
        // "1/4".
        pageCounter.text = currentActivePage + 1 + "/" + Pages.Length;
    }
}
