/*
 * Read-only card collection that enumerates as CardModel. It offers typed getters, counts and
 * capacities per kind, and lookup by index, id or name.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Observers;

namespace AstroLords.Cards
{
	public interface IReadonlyCardsHolder : IEnumerable, IObservable, IEnumerable<CardModel>
	{
		int Count
		{
			get;
		}

		/// <summary>
		/// The new modifier hides the inherited generic GetEnumerator. One public method returning
		/// IEnumerator&lt;CardModel&gt; satisfies both, but the non-generic IEnumerable form still
		/// needs its own implementation.
		/// </summary>
		new IEnumerator<CardModel> GetEnumerator();

		/// <summary>
		/// Returns a non-generic IEnumerable, unlike the typed getters below.
		/// </summary>
		IEnumerable GetCardsByType(EntityType type);

		IEnumerable<ArtefactModel> GetArtifacts();

		IEnumerable<ImproveModel> GetImproves();

		IEnumerable<OfficerModel> GetOfficers();

		IEnumerable<ContractModel> GetContracts();

		IEnumerable<BossCardModel> GetBosses();

		IEnumerable<QuestCardModel> GetQuestCards();

		int GetCardsCountByType(EntityType type);

		int ArtifactsCount
		{
			get;
		}

		int ImprovesCount
		{
			get;
		}

		int OfficersCount
		{
			get;
		}

		int ContractsCount
		{
			get;
		}

		int BossesCount
		{
			get;
		}

		int QuestCardsCount
		{
			get;
		}

		int ArtifactsCapacity
		{
			get;
		}

		int ImprovesCapacity
		{
			get;
		}

		int OfficersCapacity
		{
			get;
		}

		int GetCapacity(EntityType type);

		int TotalCapacity
		{
			get;
		}

		CardModel GetCardByInd(int ind);

		CardModel GetCard(long id);

		bool Contains(long cardId);

		List<CardModel> GetCardsByName(string name);
	}
}
