/*
 * Checks the small utility types. Observable raises Changed only when the value differs, and
 * SecureInt32 behaves like an int in arithmetic, comparison, text and hashing. MonoSingleton
 * destroys a second instance, and ThreadRouter holds a callback from a worker thread until the
 * next frame.
 */
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Extentions.SecureTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ExtentionsTests : GameTest
	{
		[Fact]
		public void ObservableRaisesChangedOnlyOnARealChange()
		{
			var observable = new Observable<int>(3);
			var seen = new List<int>();
			observable.Changed += seen.Add;

			// Assigning the value it already holds raises nothing; only the change to 5 is seen.
			observable.Value = 3;
			observable.Value = 5;

			Assert.Equal(new[] { 5 }, seen);
		}

		[Fact]
		public void SecureInt32KeepsArithmeticAndComparison()
		{
			SecureInt32 a = 7;
			SecureInt32 b = 5;
			// a becomes 8, so the sum below is 8 + 5 = 13 and the difference 8 - 5 = 3.
			a++;

			Assert.Equal(13, (int)(a + b));
			Assert.Equal(3, (int)(a - b));
			// The int literal 5 is compared with a SecureInt32 directly.
			Assert.True(a > b && b <= 5 && a != b);
			Assert.Equal("8", a.ToString());
			Assert.Single(new HashSet<SecureInt32> { a, new SecureInt32(8) }); // equal values, their own offsets: one key
		}

		class Solo : MonoSingleton<Solo> { }

		[Fact]
		public void MonoSingletonKeepsOneInstance()
		{
			var first = Solo.Instance;
			var second = Make<Solo>();
			Frames(1);

			Assert.Same(first, Solo.Instance);
			// Unity's overloaded == reports a destroyed object as null while the C# reference
			// still exists, so Assert.Null would not see the destruction.
			Assert.True(second == null);
		}

		[Fact]
		public void ThreadRouterRunsARoutedCallbackOnTheNextUpdate()
		{
			Make<ThreadRouter>();
			bool ran = false;
			var worker = new System.Threading.Thread(() => ThreadRouter.RouteCallbackToUnityThread(() => ran = true));
			worker.Start();
			// Join makes sure the callback has been routed before the first check, so ran being
			// false shows that it waits for a frame, not for the thread.
			worker.Join();

			Assert.False(ran);
			Frames(1);
			Assert.True(ran);
		}
	}
}
