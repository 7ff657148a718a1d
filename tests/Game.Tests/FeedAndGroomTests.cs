using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FeedAndGroomTests : IDisposable
{
	public FeedAndGroomTests()
	{
		// A horse picked in an earlier test would be sought again on the new farm.
		NavigationController.GameParams.SelectedAnimalName = null;
	}

	public void Dispose()
	{
		Engine.StopApp();
	}

	[Fact]
	public void FoodDroppedOnTheGroundIsGrazedAndTheBrushDraggedOverTheHorseCleansIt()
	{
		FarmTests.PickHorseInBarn();
		Assert.True(GUIRecorder.ClickNext("Feed and groom"));
		Engine.Run(5);
		Animal horse = HerdFactory.GetSelectedAnimal().GetComponent<AnimalBehavior>().animal;
		// The horse answers the pick (here it turns to the player) before it is fed.
		Assert.True(Engine.RunUntilInRealTime(() => horse.currentGoal == null && horse.currentAction == null, 1000));
		FoodField foodField = Terrain.activeTerrain.GetComponent<FoodField>();
		int foodItems = foodField.foodItems.Count;
		// The food lies at the lower left of the tray that hangs in front of the camera, the brush to its right, and
		// the ground of the stall shows at the lower right.
		Engine.Tap(93, 197);
		Assert.True(Engine.RunUntilShown("Touch the ground\nto give me food", 5));
		Engine.Tap(900, 100);

		Assert.Equal(foodItems + 1, foodField.foodItems.Count);
		Assert.IsType<GrazeGoal>(horse.currentGoal);
		Assert.False(Engine.Shows("Touch the ground\nto give me food"));

		float dirt = horse.dirtyQuantity;
		// The brush is dragged to the middle of the horse, which the pick may have turned and moved a step.
		Input.SimulateDrag(new Vector2(696, 245), Engine.ScreenPoint(horse.gameObject.transform.position + Vector3.up), 5);
		Engine.Run(10);
		Assert.True(horse.dirtyQuantity < dirt);
	}
}
