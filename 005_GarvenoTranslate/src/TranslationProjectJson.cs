/*
 * Defines plain data shapes for returning a translation project, its assets and content-tree nodes
 * to the client.
 */
using System;
using System.Collections.Generic;

namespace Garveno.Translate 
{
    public class TranslationProjectJson
    {
        public int ID { get; set; }

        public string Status { get; set; }

        public List<TranslationProjectAssetJson> Assets { get; set; }

        public bool Editable { get; set; }

        /// <summary>
        /// Assets starts as an empty list, so a new instance never has a null Assets collection.
        /// </summary>
        public TranslationProjectJson()
        {
            this.Assets = new List<TranslationProjectAssetJson>();
        }
    }

    public class TranslationProjectAssetJson
    {
        public int ID { get; set; }

        public string Status { get; set; }

        public string Name { get; set; }
    }

    public class TreeNode
    {
        public int ID { get; set; }

        public String Name { get; set; }

        public bool HasChildren { get; set; }

        public bool Selected { get; set; }
    }
}
