/*
 * Keeps a chart's annotations in an untyped list and ties each one to the owning chart component.
 * Adding, inserting or replacing an item hands the component to items that are Annotation
 * instances, so their later property changes can invalidate the chart. Add, Insert, Remove and
 * RemoveAt also invalidate the layer-level cache themselves. Clone builds a new collection on the
 * same component.
 */
namespace Infragistics.UltraChart.Core.Annotations
{
	using System;
	using System.Collections;
	using Infragistics.UltraChart.Resources.Appearance;
	using Infragistics.UltraChart.Resources;
	using Infragistics.UltraChart.Shared.Styles;

	[System.ComponentModel.ListBindable( false )]
	public class AnnotationCollection : CollectionBase, IChartCollection, IProvideChartComponent
	{
		#region IProvideChartComponent Implementation

		private IChartComponent _component;

		IChartComponent IProvideChartComponent.ChartComponent
		{
			get { return this.Component; }
			set { this.Component = value; }
		}

		#endregion IProvideChartComponent Implementation

		public AnnotationCollection( IChartComponent component )
		{
			this.Component = component;
		}

		internal IChartComponent Component
		{
			get { return _component; }
			set { _component = value; }
		}

		/// <summary>
		/// Replacing an item attaches the component to the new Annotation but, unlike Add and
		/// Insert, does not invalidate the cache.
		/// </summary>
		public IAnnotation this[ int index ]
		{
			get
			{
				return (IAnnotation)List[ index ];
			}
			set
			{
				List[ index ] = value;

				Annotation annotation = value as Annotation;

				if ( annotation != null )
				{
					annotation.SetComponent( this.Component );
				}
			}
		}

		public int Add( IAnnotation annotation )
		{
			int index = List.Add( annotation );

			Annotation annotationObj = annotation as Annotation;

			if ( annotationObj != null )
			{
				annotationObj.SetComponent( this.Component );
			}

			if (this.Component != null)
				this.Component.Invalidate(CacheLevel.LayerLevelCache);

			return index;
		}

		public void Remove( IAnnotation annotation )
		{
			List.Remove( annotation );

			if (this.Component != null)
				this.Component.Invalidate(CacheLevel.LayerLevelCache);
		}

		/// <summary>
		/// Because this hides CollectionBase.RemoveAt rather than overriding it, a call through a
		/// CollectionBase reference skips the invalidation.
		/// </summary>
		public new void RemoveAt( int index )
		{
			base.RemoveAt( index );

			if (this.Component != null)
				this.Component.Invalidate(CacheLevel.LayerLevelCache);
		}

		public void Insert( int index, IAnnotation annotation )
		{
			List.Insert( index, annotation );

			Annotation a = annotation as Annotation;

			if ( a != null )
			{
				a.SetComponent( this.Component );
			}

			if (this.Component != null)
				this.Component.Invalidate(CacheLevel.LayerLevelCache);
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Annotation items are deep-copied through their own Clone, while other IAnnotation
		/// implementations are shared by reference; each Add call here also invalidates the
		/// component.
		/// </summary>
		public AnnotationCollection Clone()
		{
			AnnotationCollection copy = new AnnotationCollection( this.Component );

			foreach ( IAnnotation data in this )
			{
				Annotation annotation = data as Annotation;

				if ( annotation != null )
				{
					copy.Add( annotation.Clone() );
				}
				else
				{
					copy.Add( data );
				}
			}

			return copy;
		}
	}
}
