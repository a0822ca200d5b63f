/*
 * Builds one Page per page from a prefab under this transform and highlights one of them.
 * SetCurrent does nothing until Create has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class Paginator : MonoBehaviour
{
    [SerializeField]
    private GameObject pagePrefab;

    private List<Page> pages;

    public void SetCurrent(int page)
    {
        if (pages != null)
        {
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].IsCurrent = false;
            }

            // page is one-based, so SetCurrent(1) highlights pages[0]. Values outside 1..count
            // throw.
            pages[page - 1].IsCurrent = true;
        }
    }

    public void Create(int count)
    {
        pages = new List<Page>();

        for (int i = 0; i < count; i++)
        {
            var page = Instantiate(pagePrefab, transform).GetComponent<Page>();

            page.IsCurrent = false;

            pages.Add(page);
        }
    }

    private void Start()
    {
        
    }
}
