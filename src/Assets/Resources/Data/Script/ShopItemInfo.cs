/// <summary>
/// Plain data row for one shop item: categories, amount as number and text, display flags, bonus
/// ratio, price and price type.
/// </summary>
public class ShopItemInfo
{
	public int item_id;
	public string item_cate;
	public string item_sub_cate;
	public int amount_num;
	public string amount;
	public bool show_text;
	public bool show_icon;
	public int bonus_ratio;
	public bool show;
	public int price;
	public string price_type;
	public string event_type;
	public string name;
	public string image;
	public string desc;
}
