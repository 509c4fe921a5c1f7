/*
 * Keeps the food truck activity's food count and the count before the last increment, and saves
 * and loads both through JSON on top of the base activity model.
 */
using MTUnity.Utils;

public class FoodTruckActivityUserModel : ActivityUserModel
{
    public int foodCount = 0;
    public int lastFoodCount = 0;

    public FoodTruckActivityUserModel()
    {

    }
    public void AddFood()
    {
        // Records the count before incrementing. At the cap, both fields end up equal to
        // MAX_FOOD_COUNT.
        lastFoodCount = foodCount;
        foodCount = System.Math.Min(FoodTruckActivityController.MAX_FOOD_COUNT, foodCount + 1);
    }
    public override void Reset()
    {
        base.Reset();
        foodCount = 0;
        lastFoodCount = 0;
    }
    public override MTJSONObject SerializeToJson()
    {
        MTJSONObject obj = base.SerializeToJson();
        obj.Add("foodCount", foodCount);
        obj.Add("lastFoodCount", lastFoodCount);
        return obj;
    }
    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if(data != null)
        {
            // Keys that are absent default to 0.
            foodCount = data.GetInt("foodCount", 0);
            lastFoodCount = data.GetInt("lastFoodCount", 0);
        }
        else
        {
            // Null data zeroes both counts through Reset.
            Reset();
        }
    }
}
