using UnityEngine;

public class GameLogic : MonoBehaviour {
	public GameObject prefabCardGrid;
	public GameObject[] cardSquares = new GameObject[16];

	public static GameLogic instance;
	public static bool[][] actRect;
	public static Vector2 cardOffset;
	public static CardGrid actCardGrid;

	// Use this for initialization
	void Start () {
		instance = this;
	}

	public static void DeleteCurrentCard(){
		if (actCardGrid != null) { 
			actCardGrid.OnSuicide(); 
			actCardGrid = null;
		}
	}

	/// <summary>
	/// Does nothing until Start has set instance.
	/// </summary>
	public static void CreatePlayableLayout(bool[][] card) {
		if (instance == null)
			return;
		CreatePlayableLayout(card, instance.prefabCardGrid);
	}

	/// <summary>
	/// card is indexed [x][z] and must be rectangular and non-empty, since card[0] sets the depth.
	/// </summary>
	public static void CreatePlayableLayout(bool[][] card, GameObject ovverideCardGrid){
		if (instance == null)
			return;
		//instantiate the master object
		GameObject newCard = Instantiate(ovverideCardGrid);
		actCardGrid = newCard.GetComponent<CardGrid>();

		actRect = card;
		// The offset centres the grid on the prefab origin; for example a 4-wide card gives 1.5 -
		// x, so the squares sit at x - 1.5 up to x + 1.5.
		cardOffset.x = (card.Length-1) * 0.5f - newCard.transform.position.x;
		cardOffset.y = (card[0].Length-1) * 0.5f - newCard.transform.position.z;
		
		//fill the card for fun!
		for (int x = 0; x < card.Length; x++) {
			for (int z = 0; z < card[0].Length; z++) {
				if (card[x][z]) {
					// The bits mark open edges: 8 = -z, 1 = +x, 2 = +z, 4 = -x. The result lies in
					// 0..15 and picks one of the 16 square prefabs; for example a lone square is
					// 15.
					int id = 0;
					if (z == 0 || !card [x] [z - 1])
						id += 8;
					if (x+1 >= card.Length || !card [x+1] [z])
						id += 1;
					if (z+1 >= card[0].Length || !card [x] [z + 1])
						id += 2;
					if (x == 0 || !card [x - 1] [z])
						id += 4;
					newCard = Instantiate(instance.cardSquares[id]);
					newCard.transform.position = new Vector3(x-cardOffset.x, 0f, z-cardOffset.y);
					actCardGrid.AddSquare(newCard);
				}
			}
		}
		actCardGrid.OnSetupFinished();
	}
}
