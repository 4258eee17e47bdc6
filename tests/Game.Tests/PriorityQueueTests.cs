/*
 * Queues six ages, ordered ascending by compareFun, and checks that they dequeue lowest first.
 */
using System.Collections.Generic;
using Xunit;

public class PriorityQueueTests
{
	[Fact]
	public void DequeuesLowestFirstAsTheCacheEvictsOldest()
	{
		var queue = new PriorityQueue<int>();
		queue.compareFun = (a, b) => a.CompareTo(b);
		foreach (int age in new[] { 5, 1, 9, 3, 7, 3 })
			queue.Queue(age);

		var order = new List<int>();
		while (queue.Count > 0)
			order.Add(queue.Dequeue());

		// Both 3s come out, so duplicate priorities are kept.
		Assert.Equal(new[] { 1, 3, 3, 5, 7, 9 }, order);
	}
}
