
/*
 * Plain data holders with public fields and no behaviour. A TournamentItem pairs three display
 * strings with a Tournament, which holds its dates, duration, remaining time, status and flags,
 * plus the Prize on offer with its cost, values, text and links.
 */
namespace DealOrNoDeal
{
    public class TournamentItem
    {
        public string entry;

        public string estimatedTime;

        public string availablePlays;

        public Tournament tournament;
    }
    
    public class Tournament 
    {
    	public int id;
    	
    	public System.DateTime startDate;

    	public System.DateTime endDate;

    	public int duration;

    	public string status;
    	
    	public int leftTime;

    	public Prize prize;
    	
    	public bool prizeCash;
    	
    	public bool fulfilled;
    }
    
    public class Prize
    {
    	public int id;
    	
    	public string name;
    	
    	public string imageUrl;
    	
    	public int cost;
    	
    	public int retailValue;

    	public string descriptiveText;
    	
    	public string fulfillmentUrl;
    	
    	public bool enabled;
    }
}
