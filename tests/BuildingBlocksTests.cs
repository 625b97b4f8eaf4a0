/*
 * Unit tests for three browserClient pieces: Compressor must return its input after compress and
 * deCompress and must shrink a long run, Queue must give items in order and block as the calls
 * below show, and WaitEvent must end a timed wait false unless signalled.
 */
using System;
using System.Threading;
using browserClient;
using Xunit;

public class CompressorTests
{
	[Fact]
	public void DeCompressGivesBackWhatCompressPacked()
	{
		String text = "abcabcabcabcabcabcabcabc hello world hello world hello world, and some text after it, \u05e9\u05dc\u05d5\u05dd \u05e9\u05dc\u05d5\u05dd";
		char[] input = text.ToCharArray();
		Compressor zipper = new Compressor();
		// The calls take the first and the last index, so Length - 1 covers the whole array.
		char[] packed = zipper.compress(input, 0, input.Length - 1);
		char[] unpacked = new Compressor().deCompress(packed, 0, packed.Length - 1);
		Assert.Equal(text, new String(unpacked));
	}

	[Fact]
	public void LongRepeatsPackSmaller()
	{
		char[] input = new String('x', 2000).ToCharArray();
		char[] packed = new Compressor().compress(input, 0, input.Length - 1);
		// 2000 identical characters must pack to fewer than 500.
		Assert.True(packed.Length < input.Length / 4);
	}
}

public class QueueAndWaitEventTests
{
	[Fact]
	public void QueueGivesItemsInOrderAndGetWaitsForPut()
	{
		browserClient.Queue queue = new browserClient.Queue(0);
		queue.put("a");
		queue.put("b");
		Assert.Equal("a", queue.get(false));
		Assert.Equal("b", queue.get(false));
		// get(true) on an empty queue gives null without waiting, while get(false) below waits for
		// the late put.
		Assert.Null(queue.get(true));

		Thread putter = new Thread(() => { Thread.Sleep(200); queue.put("late"); });
		putter.Start();
		Assert.Equal("late", queue.get(false));
		putter.Join();

		// a put waiting on a full queue goes on when the queue is cleared
		browserClient.Queue full = new browserClient.Queue(1);
		full.put("a");
		// Background, so a put that never returns can't keep the test run alive.
		Thread blocked = new Thread(() => full.put("b")) { IsBackground = true };
		blocked.Start();
		Thread.Sleep(200);
		full.clear();
		Assert.True(blocked.Join(5000));
	}

	[Fact]
	public void SignalWakesAWaitAndATimedWaitEndsFalse()
	{
		WaitEvent evt = new WaitEvent();
		Assert.False(evt.startWait(100));

		Thread signaller = new Thread(() => { Thread.Sleep(200); evt.signal(); });
		signaller.Start();
		Assert.True(evt.startWait(5000));
		signaller.Join();
	}
}
