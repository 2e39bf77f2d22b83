/*
 * Builds the GDK toolkit's value containers and equipment as a GDK game scene would, and checks
 * how values flow between them. Points, stats and options are linked as affectors and affectees
 * and marked dirty, then read a frame later through labels bound with UIDisplayData. The same
 * containers also check link types and cycles and round-trip through JSON. The equipment test
 * swaps in SampleItemManager as the item manager and builds items with Item. It then follows
 * equipping, unequipping and slot loading through the wearer's option container.
 */
using System.Collections.Generic;
using NorneFen.GDK;
using NorneFen.UI;
using Play;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The GDK toolkit's samples, built as a scene of a GDK game would hold them.
	/// </summary>
	public class GdkTests
	{
		/// <summary>A GDK game's item manager; the toolkit leaves only the item kind to the game.</summary>
		class SampleItemManager : ItemManagerBase<TestEquipSlot>
		{
			/// <summary>
			/// Refuses every item; the tests build their items directly and use the manager only to
			/// look them up by guid.
			/// </summary>
			public override bool AddItem(NorneFen.ItemTemplate template, int count) { return false; }
		}

		/// <summary>
		/// Makes a label named after dataName whose text UIDisplayData keeps in step with that
		/// value of the container.
		/// </summary>
		static UILabel Label(GameObject parent, NorneFen.DataContainer container, string dataName)
		{
			UILabel label = Build.Label(parent, dataName, string.Empty);
			UIDisplayData display = label.gameObject.AddComponent<UIDisplayData>();
			display.dataContainer = container;
			display.dataName = dataName;
			return label;
		}

		[Fact]
		public void PointsFollowStatsAndOptionsRefuseCyclesAndWrongTypesAndKeepAsJson()
		{
			using (var run = new Run()) {
				GameObject hero = Run.Off("Hero");
				TestStatContainer stats = Build.Add<TestStatContainer>(hero, "Stats");
				TestOptionContainer options = Build.Add<TestOptionContainer>(hero, "Options");
				TestPointContainer points = Build.Add<TestPointContainer>(hero, "Points");
				// Links are set both ways before the hero wakes: affectors on the points,
				// affectees on the sources.
				points.affectors.AddRange(new ValueContainerBase[] { stats, options });
				stats.affectees.Add(points);
				options.affectees.Add(points);
				UILabel maxHp = Label(hero, points, "maxHp"), maxAp = Label(hero, points, "maxAp");
				hero.SetActive(true);

				stats.str = 5;
				stats.intel = 3;
				options.damage = 4;
				// Changes spread only after dirty is set and a frame passes. From str 5, intel 3
				// and damage 4, the test expects maxHp 5, maxAp 9 and maxMp 3.
				stats.dirty = true;
				run.Do("wait 0.1");
				Assert.Equal(new[] { "5", "9" }, new[] { maxHp.text, maxAp.text });
				Assert.Equal(3f, points.maxMp);
				Assert.True(points.CheckAffectorType());

				// containers linked at run time follow later changes, a point container's maxima too.
				TestPointContainer linked = Build.Add<TestPointContainer>(hero, "Linked"), party = Build.Add<TestPointContainer>(hero, "Party");
				// AffectsTo links at run time, and party follows linked's maxima: maxAp 4 from
				// damage, and maxAc 0 until defense is set to 6.
				options.AffectsTo(linked);
				linked.AffectsTo(party);
				run.Do("wait 0.1");
				Assert.Equal(new[] { 4f, 0f }, new[] { party.maxAp, party.maxAc });
				options.defense = 6;
				options.dirty = true;
				run.Do("wait 0.1");
				Assert.Equal(6f, linked.maxAc);

				// A stat container can't feed an option container: the link is refused with an
				// error, and damage stays 4.
				stats.AffectsTo(options);
				options.UpdateValues();
				Assert.Equal(4f, options.damage);
				Assert.Contains(EngineHost.errors, e => e.Contains("can't be affector of 'NorneFen.GDK.TestOptionContainer"));
				TestStatContainer other = Build.Add<TestStatContainer>(hero, "Other");
				other.affectees.Add(stats);
				stats.affectees.Add(other);
				// stats and other affect each other, so the recursion check returns false and
				// logs.
				Assert.False(stats.CheckRecursion(stats, true));
				Assert.Contains(EngineHost.errors, e => e.Contains("infinite recursion detected"));

				Dictionary<string, object> json = stats.ToJSON();
				// The stat at zero is left out, so the JSON holds only STR and INT, and loading it
				// gives values 5, 0 and 3; an unknown key makes FromJSON return false.
				Assert.Equal(new Dictionary<string, object> { { "STR", 5f }, { "INT", 3f } }, json);
				TestStatContainer loaded = Build.Add<TestStatContainer>(hero, "Loaded");
				Assert.True(loaded.FromJSON(json));
				Assert.Equal(new[] { 5f, 0f, 3f }, loaded.values);
				Assert.False(loaded.FromJSON(new Dictionary<string, object> { { "LUCK", 1 } }));
			}
		}

		[Fact]
		public void EquippingLinksTheItemsOptionsToTheWearerAndTheSlotsKeepAsJson()
		{
			using (var run = new Run()) {
				GameObject managers = NorneFen.ManagerBase<NorneFen.ItemManager>.instance.gameObject;
				// DestroyImmediate removes the current item manager at once, so SampleItemManager
				// can take its place on the same object.
				Object.DestroyImmediate(NorneFen.ManagerBase<NorneFen.ItemManager>.instance);
				managers.AddComponent<SampleItemManager>();

				GameObject hero = Run.Off("Hero");
				TestItemEquipments equipments = Build.Add<TestItemEquipments>(hero, "Equipments");
				TestOptionContainer worn = Build.Add<TestOptionContainer>(hero, "Worn");
				equipments.optionContainer = worn;
				ItemInstance sword = Item("Sword", TestOption.Damage, 7f), shield = Item("Shield", TestOption.Defense, 3f);
				UILabel count = Label(sword.gameObject, sword, "itemCount");
				hero.SetActive(true);
				Assert.Same(sword, SampleItemManager.instance.FindItemInstance(sword.itemGuid));

				ItemInstance dropped;
				// dropped receives any item the slot held before. A frame after equipping, the
				// sword's options reach worn, and equipments has become its parent.
				Assert.True(equipments.EquipItem(TestEquipSlot.RightHand, sword, out dropped));
				run.Do("wait 0.1");
				Assert.Equal(7f, worn.damage);
				Assert.Same(equipments.transform, sword.transform.parent);
				Dictionary<string, object> json = equipments.ToJSON();
				// Slots are saved by name with the item's guid, and loading finds the item again
				// by that guid.
				Assert.Equal(new Dictionary<string, object> { { "RightHand", sword.itemGuid } }, json);
				TestItemEquipments loaded = Build.Add<TestItemEquipments>(hero, "Loaded");
				loaded.optionContainer = Build.Add<TestOptionContainer>(hero, "Loaded Worn");
				Assert.True(loaded.FromJSON(json));
				Assert.Same(sword, loaded.itemInstances[1]);
				run.Do("wait 0.1");
				Assert.Equal(7f, ((TestOptionContainer)loaded.optionContainer).damage);

				Assert.Same(sword, equipments.UnequipItem(TestEquipSlot.RightHand));
				equipments.EquipItem(TestEquipSlot.LeftHand, shield, out dropped);
				run.Do("wait 0.1");
				// Unequipped, the sword loses its parent and its damage leaves worn; the shield
				// adds its defense.
				Assert.Equal(new[] { 0f, 3f }, worn.values);
				Assert.Null(sword.transform.parent);

				// loading the saved slots takes off what is worn now.
				Assert.True(equipments.FromJSON(json));
				run.Do("wait 0.1");
				Assert.Equal(new[] { 7f, 0f }, worn.values);

				// A count set below zero is shown as 0.
				sword.itemCount = 2;
				sword.itemCount = -3;
				Assert.Equal("0", count.text);
			}
		}

		/// <summary>An item instance whose option container gives one option.</summary>
		static ItemInstance Item(string name, TestOption option, float value)
		{
			GameObject go = new GameObject(name);
			ItemInstance item = go.AddComponent<ItemInstance>();
			// The option is set before the item is used, so equipping has a value to pass on.
			item.optionContainer = go.AddComponent<TestOptionContainer>();
			((TestOptionContainer)item.optionContainer).SetValue(option, value, null);
			return item;
		}
	}
}
