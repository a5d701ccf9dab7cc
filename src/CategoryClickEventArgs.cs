/*
 * Event data for a category click: name, id, app count, plus a search text and subcategory count.
 * The constructor sets all five fields, replacing the -1 and 0 defaults.
 */
namespace AppMarket
{
    public class CategoryClickEventArgs : System.EventArgs
    {
        public string strName;
        public int nid = -1;
        public int nAppNum = 0;
        public string strSearch;  //用于搜索按子类分类的界面
        public int nSubCatNum;  //用于搜索按子类分类的界面
        public CategoryClickEventArgs(string strName, int nid, int nAppNum, string strSearch, int nSubCatNum)
        {
            this.strName = strName;
            this.nid = nid;
            this.nAppNum = nAppNum;
            this.strSearch = strSearch;
            this.nSubCatNum = nSubCatNum;
        }
    }
}
