/*
 * Empty container for quest global events; it declares no event types.
 */
namespace BubbleBirds5.GlobalEvents
{	
	public class GE_Quest
	{
		
	}
}
