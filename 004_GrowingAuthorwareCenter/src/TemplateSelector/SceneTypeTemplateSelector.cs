/*
 * Picks a WPF data template for a scene item by reading, through reflection, a property named
 * IsRecommendScene; a true value gives RecommendTypeDataTemplate, and every other item, including
 * one without that property, gets CommonTypeDataTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Growing.AuthorwareCenter.Models;
using System.Reflection;


namespace Growing.AuthorwareCenter.TemplateSelector
{
    public class SceneTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RecommendTypeDataTemplate { set; get; }

        public DataTemplate CommonTypeDataTemplate { set; get; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            Type type = item.GetType();
            bool isRecommendScene = false;
            // Scans the public properties by name; the first match ends the loop, and its value is
            // unboxed as bool, so a non-bool property of that name throws.
            foreach (var pri in type.GetProperties())
            {
                if (pri.Name == "IsRecommendScene")
                {
                    isRecommendScene = (bool)pri.GetValue(item, null);
                    break;
                }
            }
            if (isRecommendScene)
            {
                return RecommendTypeDataTemplate;
            }
            if (!isRecommendScene)
            {
                return CommonTypeDataTemplate;
            }
            return null;   
        }    
    }
}
