/*
 * Builds an ordered list of level items and hands them out one at a time. The items come either
 * from a text asset or from random draws. Each Create overload fills the items array and sets the
 * average spacing maxDistanceDelta. NextItem then walks the array with a shared read index, and
 * with AutoLoop it restarts at the end and adds to a growing distance offset. Rewind clears both
 * the index and the offset, and Shuffle redraws the existing items in place with the same spacing.
 */
using UnityEngine;
using System.IO;
using System;
using System.Globalization;

/*
 * Takes a level description file from Resources and creates
 * a list of items. LaunchController/PersistenceHandler can be
 * used to configure a level selection based upon this.
 * Level generation is similar to creating them on the fly, but
 * occurs only at game start.
 * */

public class ItemArrayHandler : MonoBehaviour {
	/// <summary>
	/// Values run Energizer 0, Thrower 1, Blocker 2 and BASEITEMTYPE_COUNT 3, while DistanceSign is
	/// pinned to 3 and so shares that value; Highscore, Topscore and ITEMTYPE_COUNT follow as 4, 5
	/// and 6.
	/// </summary>
	public enum itemType {
		Energizer,
		Thrower,
		Blocker,
		BASEITEMTYPE_COUNT,
		DistanceSign = 3,
		Highscore,
		Topscore,
		ITEMTYPE_COUNT
	};

	public static int TYPECOUNT { get { return (int)itemType.BASEITEMTYPE_COUNT; }}

	const float VALUE_MIN = 0.05f;
	const float VALUE_MAX = 0.2f;


	/// <summary>
	/// Create(int) draws types from 0 to itemPrefabs.Length - 1, so the number of prefabs bounds
	/// which types random levels contain.
	/// </summary>
	public GameObject[] itemPrefabs;
	public static string[] itemTags = new string[] { "Energizer","Thrower","Blocker" };

	public class Item {
		public itemType type;
		public float positionAtDistance;
		public float positionAtHeight;
		public bool isConsumeable;
		public float value;
	}
	
	Item[] items;
	float maxDistanceDelta;
	float _distanceOffset;
	/// <summary>
	/// Index of the next item NextItem returns; Rewind and Create(int) set it back to 0.
	/// </summary>
	int iterator;


	public int itemCount { get { return items.Length; }}	
	public float distanceOffset { get { return _distanceOffset; }}


    public int defaultItemCount = 20;
	public float maxDistance = 400;
	public float maxHeightRange;
	public static char descriptionSeparator = ',';
    public bool AutoLoop = false;
	
	/// <summary>
	/// Expects a count on the first line, then one line per item as distance, height, type number,
	/// consumable flag and value, parsed with the invariant culture. A null asset leaves the
	/// previous items untouched, and iterator and offset are not reset here.
	/// </summary>
	public void Create (TextAsset levelAsset) {
		if(levelAsset != null) {
			int iNum;
			
			StringReader textReader = new StringReader(levelAsset.text);
			
			if(int.TryParse(textReader.ReadLine(), NumberStyles.Any, CultureInfo.InvariantCulture,
			                out iNum)) {
				items = new Item[iNum];
				string txtLine;
				int i;
				
				for(i=0; i<iNum; i++) {
					if((txtLine=textReader.ReadLine()) != null) {
						string[] ssa = txtLine.Split(descriptionSeparator);
						try {
							// The Item is stored before parsing, so a malformed line leaves a
							// partly filled item with default fields; only a missing line leaves a
							// null slot.
							items[i] = new Item();
							items[i].positionAtDistance = float.Parse(ssa[0], CultureInfo.InvariantCulture);
							items[i].positionAtHeight = float.Parse(ssa[1], CultureInfo.InvariantCulture);
							items[i].type = (itemType) int.Parse(ssa[2], CultureInfo.InvariantCulture);
							// Only exactly 1 marks an item consumable; any other number gives
							// false.
							items[i].isConsumeable = (int.Parse(ssa[3], CultureInfo.InvariantCulture) == 1)?(true):(false);
							items[i].value = float.Parse(ssa[4], CultureInfo.InvariantCulture);
						}
						catch {
							Debug.Log("LevelCreation: error parsing level item entry, line #"+(i+1));
						}
					}
					else {
						Debug.Log("LevelCreation: error in level-description, line #"+(i+1));
					}
				}
				// The average spacing is the last distance over the count, e.g. last item at 400
				// with 20 items gives 20. A header of 0 or a missing last line keeps the spacing.
				if(i > 0 && items[i-1] != null)
					maxDistanceDelta = items[i-1].positionAtDistance / iNum;
			}
			else {
				Debug.Log("LevelCreation: error in level-description header...");
			}
		}
	}

    public void Create() {
        Create(defaultItemCount);
    }

	/// <summary>
	/// With maxDistance 400 and count 20 the spacing is 20, and each distance is drawn between the
	/// previous one plus 0.2 and the previous one plus 20. Distances therefore rise and the last
	/// one ends at most at 400.
	/// </summary>
	public void Create (int count) {
		float zPos = 0.0f;
		iterator = 0;
		maxDistanceDelta = maxDistance / count;
		
		items = new Item[count];
		
		for(int i=0; i<count; i++) {
			// Generated items keep isConsumeable at its default false.
			items[i] = new Item();
			items[i].type = (itemType) UnityEngine.Random.Range(0, itemPrefabs.Length);
			items[i].positionAtHeight = UnityEngine.Random.Range(-maxHeightRange, maxHeightRange);
			items[i].positionAtDistance = UnityEngine.Random.Range(zPos + VALUE_MAX, zPos + maxDistanceDelta);
			items[i].value = UnityEngine.Random.Range(VALUE_MIN, VALUE_MAX);
			zPos = items[i].positionAtDistance;
		}
	}
	
	public void Rewind () {
		_distanceOffset = 0;
		iterator = 0;
	}
	
	/// <summary>
	/// With AutoLoop, after the last item at 390 and a spacing of 20, the offset grows by 410 and
	/// the first item is returned again.
	/// </summary>
	public Item NextItem () {
		if(iterator < items.Length) {
			iterator++;
			return items[iterator-1];
		}
		else {
            if (AutoLoop)
            {
                _distanceOffset += items[iterator-1].positionAtDistance + maxDistanceDelta;
                iterator = 0;
                return items[iterator++];
            }
            else
                return null;
		}
	}
	
	/// <summary>
	/// The array and its count are kept, and isConsumeable is left alone. Types are drawn over all
	/// six values 0 to 5, including the sign and score types. Each distance starts at least 2 past
	/// the previous one.
	/// </summary>
	public void Shuffle (float balance) {
		float zPos = 0.0f;
		
		for(int i=0; i<items.Length; i++) {
			items[i].type = (itemType) UnityEngine.Random.Range(0, (int)itemType.ITEMTYPE_COUNT);
			items[i].positionAtHeight = UnityEngine.Random.Range(-maxHeightRange, maxHeightRange);
			items[i].positionAtDistance = UnityEngine.Random.Range(zPos, zPos + maxDistanceDelta);
			items[i].value = UnityEngine.Random.Range(VALUE_MIN, VALUE_MAX);
			zPos = items[i].positionAtDistance + 2.0f;
		}
	}
}
